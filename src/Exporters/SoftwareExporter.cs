/*
 * Reads software catalog rows from either MariaDB or SQL Server in offset/limit pages and turns
 * each page into a list of Software objects for export. PrepareDataForExportAsync drives the flow
 * by pulling pages from a lazily started async iterator. That iterator first counts rows, then
 * runs one paged query per batch on a single open connection. Each row becomes a Software record
 * with a normalized evidence label, and its non-empty optional columns become named properties.
 * The log and progress callbacks report the work, and SqlTimeout applies to every command.
 */
using MySqlConnector;
using Calsafen.ETL.Lib.Adapters;
using Calsafen.ETL.Lib.Adapters.Implementation.MariaDb;
using Calsafen.ETL.Lib.Adapters.Implementation.SqlServer;
using Calsafen.ETL.Lib.Definition.DataTable;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors.Extractor.Enums;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Constants;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters.Model;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters
{
    public class SoftwareExporter
    {
        public delegate void LogInfoDelegate(string message);

        public delegate void ProgressInfoDelegate(string message, float progress);

        #region Public Properties

        /// <summary>
        /// Invoked before each page query with a range label and a percentage from 0 up to, but not
        /// reaching, 100; when left null, progress reporting is skipped.
        /// </summary>
        public ProgressInfoDelegate OnProgressChanged { get; set; }

        /// <summary>
        /// Receives one message per page, carrying that page's row count, before its rows are
        /// mapped.
        /// </summary>
        public LogInfoDelegate OnLogInfoChanged { get; set; }

        /// <summary>
        /// Timeout for all Sql operations
        /// </summary>
        public int SqlTimeout { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Streams one list per database page rather than loading everything at once;
        /// fingerprintsBatchSize sets the page size, and a nonzero total caps how many rows are
        /// read, while zero reads every row the count query reports.
        /// </summary>
        public async IAsyncEnumerable<IEnumerable<Software>> PrepareDataForExportAsync(
            string sqlConnectionString,
            DriverType driverType,
            int fingerprintsBatchSize,
            int total,
            [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            // No database work happens here; the connection is opened when the await foreach below
            // requests the first page.
            var allItemsTable = GetSoftwareAsync(sqlConnectionString, driverType, fingerprintsBatchSize, total, cancellationToken);

            await foreach (var item in allItemsTable.WithCancellation(cancellationToken))
            {
                OnLogInfoChanged?.Invoke($"Processing batch of {item.Rows?.Count ?? 0} fingerprints from SQL");

                var softwareList = new List<Software>();

                foreach (var row in item.Rows)
                {
                    Guid softwareId;

                    // Only SqlServer reads the column as a Guid; every other driver type, MySql
                    // included, expects a string and parses it, and a malformed string throws
                    // FormatException.
                    if (driverType == DriverType.SqlServer)
                    {
                        // For SQL Server, the ID is already a GUID
                        softwareId = (Guid)row["Id"];
                    }
                    else
                    {
                        // For MariaDB, the ID is stored as string
                        softwareId = Guid.Parse((string)row["Id"]);
                    }

                    // Name and version are copied unchanged while evidence is mapped to a fixed
                    // set of labels; Property starts empty and is filled only from the optional
                    // columns below.
                    var software = new Software
                    {
                        Id = softwareId,
                        Name = (string)row["name"],
                        Evidence = NormalizeEvidenceName((string)row["evidence"]),
                        Version = (string)row["version"],
                        Property = new List<Property>()
                    };

                    // Each optional column becomes a Property only when it has text, so an empty
                    // publisher adds no entry; language is stored under the LocaleID key.
                    if (!string.IsNullOrEmpty((string)row["publisher"]))
                    {
                        software.Property.Add(new Property("Publisher", (string)row["publisher"]));
                    }

                    if (!string.IsNullOrEmpty((string)row["edition"]))
                    {
                        software.Property.Add(new Property("Edition", (string)row["edition"]));
                    }

                    if (!string.IsNullOrEmpty((string)row["description"]))
                    {
                        software.Property.Add(new Property("Description", (string)row["description"]));
                    }

                    if (!string.IsNullOrEmpty((string)row["language"]))
                    {
                        software.Property.Add(new Property("LocaleID", (string)row["language"]));
                    }

                    if (!string.IsNullOrEmpty((string)row["swidtag"]))
                    {
                        software.Property.Add(new Property("SwidTag", (string)row["swidtag"]));
                    }

                    softwareList.Add(software);
                }

                // The list is yielded only after the whole page is mapped, and the next page is
                // not queried until the consumer asks for it.
                yield return softwareList;
            }
        }

        /// <summary>
        /// fingerprintsBatchSize and total are not passed to the local iterator; it captures them
        /// from this method's parameters for its paging arithmetic.
        /// </summary>
        private IAsyncEnumerable<EtlDataTable> GetSoftwareAsync(
            string sqlConnectionString,
            DriverType driverType,
            int fingerprintsBatchSize, 
            int total,
            CancellationToken cancellationToken)
        {
            return GetDataAsync(sqlConnectionString, driverType, cancellationToken);

            async IAsyncEnumerable<EtlDataTable> GetDataAsync(string sqlConnectionString, DriverType driverType, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken)
            {
                // Advances by the requested page size after each yielded page, not by the rows
                // actually returned, so it can end above fingerprintsToProcess.
                long fingerprintsProcessed = 0;
                long fingerprintsToProcess = 0;

                using var sqlConnection = await OpenAndReturnDbConnectionAsync(driverType, sqlConnectionString, true, cancellationToken);
                using var sqlCommand = sqlConnection.CreateCommand();

                sqlCommand.CommandTimeout = SqlTimeout;

                // Only MySql selects the MariaDB queries; any other driver type uses the SQL
                // Server ones, here and for the paged query.
                if (driverType == DriverType.MySql)
                {
                    // MariaDB
                    sqlCommand.CommandText = MariaDbQueries.SoftwareCount;
                }
                else
                {
                    // SQL Server
                    sqlCommand.CommandText = SqlServerQueries.SoftwareCount;
                }

                fingerprintsToProcess = Convert.ToInt64(sqlCommand.ExecuteScalar());

                // With 10000 counted rows and total 2500, only 2500 are processed; with total 0 or
                // larger than the count, the count wins.
                if (total != 0 && total < fingerprintsToProcess)
                    fingerprintsToProcess = total;

                while (fingerprintsProcessed < fingerprintsToProcess)
                {
                    if (OnProgressChanged != null)
                    {
                        // The label ends at processed plus total when total is below the batch
                        // size, otherwise at processed plus the batch size; the percentage uses
                        // rows done before this page, so the first report is 0.
                        var message = (total != 0 && total < fingerprintsBatchSize)
                            ? $"Fingerprint {fingerprintsProcessed} - {fingerprintsProcessed + total}/{fingerprintsToProcess}" : $"Fingerprint {fingerprintsProcessed} - {fingerprintsProcessed + fingerprintsBatchSize}/{fingerprintsToProcess}";

                        OnProgressChanged.Invoke(message, fingerprintsProcessed / (float)fingerprintsToProcess * 100.0f);
                    }

                    await using var pageCommand = sqlConnection.CreateCommand();

                    pageCommand.CommandTimeout = SqlTimeout;

                    if (driverType == DriverType.MySql)
                    {
                        // MariaDB
                        var skipCount = new MySqlParameter { ParameterName = WellKnownNames.SqlParameterOffset, Value = fingerprintsProcessed };
                        // The limit shrinks only on the last capped page: with total 2500 and
                        // batch 1000, offsets 0, 1000 and 2000 get limits 1000, 1000 and 500; with
                        // total 0 every page asks for the full batch.
                        var takeCount = new MySqlParameter { ParameterName = WellKnownNames.SqlParameterLimit, Value = (total != 0 && total - fingerprintsProcessed < fingerprintsBatchSize) ? total - fingerprintsProcessed : fingerprintsBatchSize };

                        pageCommand.Parameters.Add(skipCount);
                        pageCommand.Parameters.Add(takeCount);

                        pageCommand.CommandText = MariaDbQueries.SoftwareListWithOffset;
                    }
                    else
                    {
                        // SQL Server
                        var skipCount = new Microsoft.Data.SqlClient.SqlParameter { ParameterName = WellKnownNames.SqlParameterOffset, SqlValue = fingerprintsProcessed };
                        // Same offset and limit as the MariaDB branch, set through SqlValue for
                        // the SqlClient parameter type.
                        var takeCount = new Microsoft.Data.SqlClient.SqlParameter { ParameterName = WellKnownNames.SqlParameterLimit, SqlValue = (total != 0 && total - fingerprintsProcessed < fingerprintsBatchSize) ? total - fingerprintsProcessed : fingerprintsBatchSize };

                        pageCommand.Parameters.Add(skipCount);
                        pageCommand.Parameters.Add(takeCount);

                        pageCommand.CommandText = SqlServerQueries.SoftwareListWithOffset;
                    }

                    // The reader is disposed in the finally block, which runs only once the
                    // consumer resumes past the yield or disposes the enumeration.
                    var dbDataReader = await pageCommand.ExecuteReaderAsync(cancellationToken);

                    try
                    {
                        IDataRowEnumerator enumerator = null;

                        // The casts rely on the command and reader coming from the connection
                        // created for the same driver type.
                        if (driverType == DriverType.MySql)
                        {
                            // MariaDB
                            enumerator = new MariaDbDataRowReaderEnumerator((MySqlCommand)pageCommand, (MySqlDataReader)dbDataReader, false);
                        }
                        else
                        {
                            // SQL Server
                            enumerator = new SqlServerDataRowReaderEnumerator((Microsoft.Data.SqlClient.SqlCommand)pageCommand, (Microsoft.Data.SqlClient.SqlDataReader)dbDataReader, false);
                        }

                        // A fresh table is built per page from the reader's columns, and each
                        // current row is cloned into it before the table is yielded.
                        var table = new EtlDataTable("Software", StringComparison.OrdinalIgnoreCase);

                        foreach (var dataColumn in enumerator.Columns)
                        {
                            table.Columns.Add(dataColumn);
                        }

                        while (await enumerator.ReadAsync(cancellationToken).ConfigureAwait(false))
                        {
                            table.Rows.Add(enumerator.CurrentRow.Clone(table));
                        }

                        yield return table;

                        // Without a cap and with batch 1000 over 2500 rows, processed goes 1000,
                        // 2000, 3000 and the loop stops; with total 300 and batch 1000, one page
                        // of 300 is read and processed becomes 300.
                        fingerprintsProcessed = fingerprintsProcessed + ((total != 0 && total < fingerprintsBatchSize) ? total : fingerprintsBatchSize);
                    }
                    finally
                    {
                        if (dbDataReader != null)
                        {
                            await dbDataReader.DisposeAsync();
                        }
                    }
                }

                // Reached only after all pages were produced; on early exit or an exception the
                // using declarations still dispose the command and connection.
                sqlConnection.Close();
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Matches by substring in a fixed order and returns the first hit, so "WinMsiInstaller"
        /// gives "Msi"; a value with none of the substrings becomes "Unknown".
        /// </summary>
        private static string NormalizeEvidenceName(string name)
        {
            if (name.Contains("msi", StringComparison.InvariantCultureIgnoreCase))
            {
                return "Msi";
            }
            else if (name.Contains("apt", StringComparison.InvariantCultureIgnoreCase))
            {
                return "Apt";
            }
            else if (name.Contains("mac", StringComparison.InvariantCultureIgnoreCase))
            {
                return "Mac";
            }
            else if (name.Contains("Uwp", StringComparison.InvariantCultureIgnoreCase))
            {
                return "Uwp";
            }
            else if (name.Contains("linuxpkg", StringComparison.InvariantCultureIgnoreCase))
            {
                return "LinuxPkg";
            }
            else if (name.Contains("windowsservicepkg", StringComparison.InvariantCultureIgnoreCase))
            {
                return "WindowsServicePkg";
            }

            return "Unknown";
        }

        /// <summary>
        /// Null or empty gives null; a plain integer is printed again, so "007" becomes "7";
        /// otherwise the first digit run is taken, optionally after a non-digit prefix ending in a
        /// dot, so "1.2.3" gives "1" and "v.12" gives "12".
        /// </summary>
        private static string NormalizeVersion(string version)
        {
            if (string.IsNullOrEmpty(version))
                return null;

            if (int.TryParse(version, out var v))
            {
                return v.ToString();
            }

            var match = Regex.Match(version, @"(?:\D*\.)?(\d+)");

            if (!match.Success)
            {
                // v is 0 after the failed TryParse, so a version without digits such as "beta"
                // yields "0".
                return v.ToString();
            }

            var cleaned = match.Groups[1].Value;

            if (string.IsNullOrEmpty(cleaned))
            {
                return v.ToString();
            }

            return cleaned;
        }

        /// <summary>
        /// Creates a MySqlConnector connection for MySql and a SqlClient connection otherwise, and
        /// opens it only when open is true; the caller owns and disposes the returned connection.
        /// </summary>
        private static async Task<DbConnection> OpenAndReturnDbConnectionAsync(DriverType driverType, string sqlConnectionString, bool open = true, CancellationToken cancellationToken = default)
        {
            if (driverType == DriverType.MySql)
            {
                var sqlConnection = new MySqlConnection(sqlConnectionString);

                if (open)
                {
                    await sqlConnection.OpenAsync(cancellationToken);
                }

                return sqlConnection;
            }
            else
            {
                var sqlConnection = new Microsoft.Data.SqlClient.SqlConnection(sqlConnectionString);

                if (open)
                {
                    await sqlConnection.OpenAsync(cancellationToken);
                }

                return sqlConnection;
            }
        }

        #endregion Private Methods
    }
}
