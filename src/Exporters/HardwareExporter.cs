/*
 * Reads hardware rows page by page from a MariaDB or SQL Server database and turns them into
 * batches of Hardware models for export. The private iterator opens one connection, counts the
 * rows and caps that count by the caller's total. It then runs offset/limit queries and yields
 * each page as an EtlDataTable. The public iterator consumes those tables lazily and maps each row
 * to Hardware, skipping rows without a raw UUID. Progress and log messages go out through the
 * optional delegate properties, and SqlTimeout is set on every command, so callers should assign
 * these before enumerating.
 */
using Calsafen.ETL.Lib.Adapters;
using Calsafen.ETL.Lib.Adapters.Implementation.MariaDb;
using Calsafen.ETL.Lib.Adapters.Implementation.SqlServer;
using Calsafen.ETL.Lib.Definition.DataTable;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors.Extractor.Enums;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Constants;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters.Model;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System;
using MySqlConnector;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters
{
    /// <summary>
    /// Instance state is only the callbacks and the timeout; each enumeration opens its own
    /// connection and keeps its paging position locally.
    /// </summary>
    public class HardwareExporter
    {
        /// <summary>
        /// Receives free-text log lines such as per-batch row counts and skipped rows.
        /// </summary>
        public delegate void LogInfoDelegate(string message);

        /// <summary>
        /// Receives a message describing the page about to be fetched and a percentage from 0 up to
        /// just below 100, computed before each page is read.
        /// </summary>
        public delegate void ProgressInfoDelegate(string message, float progress);

        public ProgressInfoDelegate? OnProgressChanged { get; set; }

        public LogInfoDelegate? OnLogInfoChanged { get; set; }

        /// <summary>
        /// Assigned to the CommandTimeout of the count command and of every page command; when left
        /// unset, the int default of 0 is passed through unchanged.
        /// </summary>
        public int SqlTimeout { get; set; }

        /// <summary>
        /// Yields one list per database page, and each page is read only when the consumer asks for
        /// the next list. fingerprintsBatchSize sets the page size. A nonzero total caps how many
        /// rows are read overall, while zero means every row the count query reports. Rows with an
        /// empty raw UUID are dropped, so a yielded list can be shorter than its page or even
        /// empty.
        /// </summary>
        public async IAsyncEnumerable<IEnumerable<Hardware>> PrepareDataForExportAsync(
            string sqlConnectionString,
            DriverType driverType,
            int fingerprintsBatchSize,
            int total,
            [EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            // Iterate over each batch table read from the database
            await foreach (var table in PrepareDataTablesForExportAsync(sqlConnectionString, driverType, fingerprintsBatchSize,
                               total, cancellationToken).WithCancellation(cancellationToken))
            {
                OnLogInfoChanged?.Invoke($"Received {table.Rows?.Count ?? 0} rows from table.");
                var result = new List<Hardware>();
                foreach (var tableRow in table.Rows)
                {
                    Guid id;

                    // SQL Server hands the UUID column back as a Guid value while MariaDB returns
                    // it as text, so the text form is parsed; a malformed string makes Guid.Parse
                    // throw and ends the enumeration.
                    if (driverType == DriverType.SqlServer)
                    {
                        id = (Guid)tableRow[NameOf.HardwareColumns.Uuid];
                    }
                    else
                    {
                        id = Guid.Parse((string)tableRow[NameOf.HardwareColumns.Uuid]);
                    }

                    // A row whose raw UUID is empty or null produces no Hardware entry; only a log
                    // line records its id.
                    if (string.IsNullOrEmpty((string)tableRow[NameOf.HardwareColumns.RawUuid]))
                    {
                        OnLogInfoChanged?.Invoke(
                            $"Time stamp Limitation Ignore: {id} not inserted. Exporter Excludes timestamps in this case.");
                        continue;
                    }

                    // Fill the Hardware model
                    var toAdd = new Hardware
                    {
                        Id = id,
                        Model = (string)tableRow[NameOf.HardwareColumns.Model]
                    };

                    // Manufacturer stays at the model's default unless the column holds non-empty
                    // text.
                    if (!string.IsNullOrEmpty((string)tableRow[NameOf.HardwareColumns.Manufacturer]))
                    {
                        toAdd.Manufacturer = (string)tableRow[NameOf.HardwareColumns.Manufacturer];
                    }

                    // The value goes through its string form before parsing; text that is not a
                    // whole number between 0 and 65535 makes ushort.Parse throw.
                    if (tableRow[NameOf.HardwareColumns.TypeHint] != null)
                    {
                        toAdd.TypeHint =
                            ushort.Parse(tableRow[NameOf.HardwareColumns.TypeHint].ToString());
                    }

                    result.Add(toAdd);
                }

                yield return result;
            }
        }

        /// <summary>
        /// Yields raw pages as EtlDataTable objects over one connection that is opened here and
        /// kept for the whole enumeration, including the initial count. Example with 2500 rows,
        /// batch size 1000 and total 0: pages start at offsets 0, 1000 and 2000, each asks for up
        /// to 1000 rows, and progress reports 0, 40 and 80.
        /// </summary>
        private async IAsyncEnumerable<EtlDataTable> PrepareDataTablesForExportAsync(
            string sqlConnectionString,
            DriverType driverType,
            int fingerprintsBatchSize,
            int total,
            [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            //This is the offset for iterating over the Fingerprints. The limits and offset for pagination in the DB.
            // The DB table iteration counter .. as soon it is equal or greater than the number of rows in the Hardware table we exit the loop.
            long index = 0;

            using DbConnection connection = await CreateDbConnectionAsync(driverType, sqlConnectionString,
                cancellationToken: cancellationToken);

            using DbCommand command = connection.CreateCommand();

            command.CommandTimeout = SqlTimeout;

            if (driverType == DriverType.MariaDb)
            {
                command.CommandText = MariaDbQueries.HardwareCount;
            }
            else
            {
                command.CommandText = SqlServerQueries.HardwareCount;
            }

            // The count is read once, synchronously, before paging starts, and it fixes the loop
            // bound.
            long fingerprintsAllRowsCount = Convert.ToInt64(command.ExecuteScalar());

            // A nonzero total smaller than the table lowers the bound; a total of 0, or one at or
            // above the row count, leaves the full count.
            if (total != 0 && total < fingerprintsAllRowsCount)
            {
                fingerprintsAllRowsCount = total;
            }

            while (index < fingerprintsAllRowsCount)
            {
                // Inform the receiver/user about the current progress
                if (OnProgressChanged != null)
                {
                    // When total is below the batch size, the message shows a range of total rows,
                    // matching the single short page that is then read.
                    string progressInformation = (total != 0 && total < fingerprintsBatchSize)
                        ? $"Getting items from {index} to {index + total} of {fingerprintsAllRowsCount}"
                        : $"Getting items from {index} to {index + fingerprintsBatchSize} of {fingerprintsAllRowsCount}";

                    OnProgressChanged(progressInformation,
                        (index / (float)fingerprintsAllRowsCount) * 100);
                }

                await using DbCommand dbCommand = connection.CreateCommand();
                dbCommand.CommandTimeout = SqlTimeout;

                IDataRowEnumerator rowEnumerator = null!;

                if (driverType == DriverType.MariaDb)
                {
                    MySqlParameter mariaDbParameterBatchOffset = new MySqlParameter()
                    {
                        ParameterName = WellKnownNames.SqlParameterOffset,
                        Value = index
                    };
                    // Near the end of a capped run the limit shrinks to the rows still owed. With
                    // total 2500 and batch size 1000, the page at offset 2000 asks for 2500 - 2000
                    // = 500 rows. Without a total, the limit is always the batch size.
                    MySqlParameter mariaDbParameterBatchLimit = new MySqlParameter()
                    {
                        ParameterName = WellKnownNames.SqlParameterLimit,
                        Value = total != 0 && total - index < fingerprintsBatchSize ? total - index : fingerprintsBatchSize
                    };
                    dbCommand.Parameters.Add(mariaDbParameterBatchOffset);
                    dbCommand.Parameters.Add(mariaDbParameterBatchLimit);

                    dbCommand.CommandText = MariaDbQueries.HardwareListWithOffset;
                }
                else
                {
                    // Same offset and limit as the MariaDB branch, set through SqlValue on
                    // SqlClient parameters under the shared parameter names.
                    var sqlParameterBatchOffset = new SqlParameter()
                    {
                        ParameterName = WellKnownNames.SqlParameterOffset,
                        SqlValue = index
                    };
                    var sqlParameterBatchLimit = new SqlParameter()
                    {
                        ParameterName = WellKnownNames.SqlParameterLimit,
                        SqlValue = total != 0 && total - index < fingerprintsBatchSize ? total - index : fingerprintsBatchSize
                    };
                    dbCommand.Parameters.Add(sqlParameterBatchOffset);
                    dbCommand.Parameters.Add(sqlParameterBatchLimit);

                    dbCommand.CommandText = SqlServerQueries.HardwareListWithOffset;
                }

                // The command and reader are declared inside the loop body, so they are disposed
                // at the end of each pass while the connection stays open for the next page.
                await using var dbDataReader = await dbCommand.ExecuteReaderAsync(cancellationToken);

                // The driver-specific enumerator takes the concrete command and reader types, so
                // these casts depend on CreateDbConnectionAsync having built the matching
                // connection for the same driverType.
                if (driverType == DriverType.MariaDb)
                {
                    rowEnumerator =
                        new MariaDbDataRowReaderEnumerator(
                            (MySqlCommand)dbCommand, (MySqlDataReader)dbDataReader, false);
                }
                else
                {
                    rowEnumerator =
                        new SqlServerDataRowReaderEnumerator(
                            (SqlCommand)dbCommand, (SqlDataReader)dbDataReader, false);
                }

                // Column lookups on this table ignore case.
                EtlDataTable batch = new EtlDataTable(NameOf.HardwareColumns.InventoryHardware, StringComparison.OrdinalIgnoreCase);

                foreach (var column in rowEnumerator.Columns)
                {
                    batch.Columns.Add(column);
                }

                // Each row is added as a Clone tied to batch rather than as the enumerator's
                // CurrentRow itself, and the whole page is read before anything is yielded.
                while (await rowEnumerator.ReadAsync(cancellationToken).ConfigureAwait(false))
                {
                    batch.Rows.Add(rowEnumerator.CurrentRow.Clone(batch));
                }

                // Execution pauses here until the consumer requests the next page. After that the
                // offset moves by the batch size, or by total when total is smaller. With total
                // 300 and batch size 1000, index moves to 300 and the loop ends after one page.
                yield return batch;

                //Index increase for next batch iteration
                index += total != 0 && total < fingerprintsBatchSize ? total : fingerprintsBatchSize;
            }

            // Reached only after all pages have been read; if enumeration stops early, the using
            // declarations still dispose the connection.
            connection.Close();
        }

        /// <summary>
        /// Creates a database connection based on the provided driver type and connection string,
        /// optionally opening the connection asynchronously.
        /// </summary>
        /// <param name="driverType">The type of database driver to use for creating the connection.</param>
        /// <param name="sqlConnectionString">The connection string for the database.</param>
        /// <param name="open">A value indicating whether to open the connection immediately.</param>
        /// <param name="cancellationToken">A token to signal cancellation of the task.</param>
        /// <returns>
        /// A <see cref="Task{DbConnection}"/> that represents the asynchronous operation with a created and possibly opened database connection.
        /// </returns>
        private static async Task<DbConnection> CreateDbConnectionAsync(DriverType driverType,
            string sqlConnectionString, bool open = true, CancellationToken cancellationToken = default)
        {
            // The connection is opened by default; with open set to false it is returned unopened,
            // and the caller must open it before use.
            DbConnection dbConnection;

            // Any driver type other than MariaDb gets a SQL Server connection, the same fallback
            // the query and parameter branches use.
            if (driverType == DriverType.MariaDb)
            {
                dbConnection = new MySqlConnection(sqlConnectionString);

                if (open)
                {
                    await dbConnection.OpenAsync(cancellationToken);
                }
            }
            else
            {
                dbConnection = new SqlConnection(sqlConnectionString);

                if (open)
                {
                    await dbConnection.OpenAsync(cancellationToken);
                }
            }

            return dbConnection;
        }
    }
}
