/*
 * Reads software rows from a MariaDB or SQL Server database in pages and hands them to callers as
 * batches of SoftwareRow objects. Each public method consumes a private async iterator. That
 * iterator opens one connection, counts the rows, then runs an offset/limit query per batch,
 * copies the result into an EtlDataTable and yields it. The public method then converts each table
 * into SoftwareRow objects. One pair yields software id with MD5 hash, the other MD5 hash with
 * device id. Progress messages come from the private iterators and log messages from the public
 * methods, through two optional callbacks stored on the instance.
 */
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors.Extractor.Enums;
using MySqlConnector;
using Microsoft.Data.SqlClient;
using Calsafen.ETL.Lib.Adapters;
using Calsafen.ETL.Lib.Adapters.Implementation.MariaDb;
using Calsafen.ETL.Lib.Adapters.Implementation.SqlServer;
using Calsafen.ETL.Lib.Definition.DataTable;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Constants;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters.Model;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters
{
    /// <summary>
    /// Holds no state besides the two callbacks; each export call opens its own connection and
    /// disposes it when its enumeration ends.
    /// </summary>
    public class DeviceSoftwareRelationsExporter
    {
        //============================================================
        public delegate void ProgressInfoDelegate(string message, float progress);
        /// <summary>
        /// Called before each page with a text range and a percentage; when left null, the
        /// iterators skip building the message entirely.
        /// </summary>
        private ProgressInfoDelegate _onProgressChanged;
        public ProgressInfoDelegate OnProgressChanged
        {
            get { return _onProgressChanged; }
            set { _onProgressChanged = value; }
        }

        public delegate void LogInfoDelegate(string message);
        /// <summary>
        /// Called once per batch by the public methods with the number of rows received; when left
        /// null, nothing is logged.
        /// </summary>
        private LogInfoDelegate _onLogInfoChanged;
        public LogInfoDelegate OnLogInfoChanged
        {
            get { return _onLogInfoChanged; }
            set { _onLogInfoChanged = value; }
        }

        //============================================================
        public async IAsyncEnumerable<IEnumerable<SoftwareRow>> PrepareDataForExportAsync(
            string sqlConnectionString,
            int timeout,
            DriverType driverType,
            int batchSize,
            int total,
            [EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            // Enumeration is lazy: no connection is opened until the caller starts iterating, and
            // each page is converted and yielded before the next page query runs.
            await foreach (var datatable in PrepareDataForExportAsyncInternal(sqlConnectionString, timeout, driverType, batchSize, total, cancellationToken).WithCancellation(cancellationToken))
            {
                // Reports the row count of the page as received, so an empty final page logs 0.
                _onLogInfoChanged?.Invoke($"Processed {datatable?.Rows?.Count ?? 0} relation records");
                
                // Transform EtlDataTable to SoftwareRow
                var softwareRow = new List<SoftwareRow>();
                foreach (var row in datatable!.Rows)
                {
                    Guid softwareId;
                    
                    // The rows were read without ETL type conversion. SQL Server delivers
                    // SoftwareId as a Guid that is cast directly. Any other driver type is read as
                    // text and parsed with Guid.Parse, which throws FormatException on a malformed
                    // value.
                    if (driverType == DriverType.SqlServer)
                    {
                        softwareId = (Guid)row["SoftwareId"];
                    }
                    else
                    {
                        softwareId = Guid.Parse((string)(row["SoftwareId"]));
                    }

                    var relationRow = new SoftwareRow
                    {
                        SoftwareId = softwareId,
                        SoftwareMd5Hash = (string)row["SoftwareMd5Hash"]
                    };
                    softwareRow.Add(relationRow);
                }
                    
                // One list per database page; its size equals the rows that page's query returned,
                // possibly zero.
                yield return softwareRow;
            }
        }

        //============================================================
        public async IAsyncEnumerable<IEnumerable<SoftwareRow>> PrepareSoftwareDataForExportAsync(
            string sqlConnectionString,
            int timeout,
            DriverType driverType,
            int batchSize,
            int total,
            [EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            // Same batching pattern as PrepareDataForExportAsync but fed by the hash-and-device-id
            // queries, and it fills DeviceId instead of SoftwareId.
            await foreach (var datatable in PrepareSoftwareDataForExportAsyncInternal(sqlConnectionString, timeout, driverType, batchSize, total, cancellationToken).WithCancellation(cancellationToken))
            {
                _onLogInfoChanged?.Invoke($"Processed {datatable?.Rows?.Count ?? 0} software relation records");
                
                // Transform EtlDataTable to SoftwareRow
                var softwareRow = new List<SoftwareRow>();
                foreach (var row in datatable!.Rows)
                {
                    // Both columns are cast straight to string, so a value that is not a string
                    // throws InvalidCastException here.
                    var relationRow = new SoftwareRow
                    {
                        SoftwareMd5Hash = (string)row["SoftwareMd5Hash"],
                        DeviceId = (string)row["DeviceId"]
                    };
                    softwareRow.Add(relationRow);
                }
                    
                yield return softwareRow;
            }
        }

        //============================================================
        private async IAsyncEnumerable<EtlDataTable> PrepareSoftwareDataForExportAsyncInternal(
            string sqlConnectionString,
            int timeout,
            DriverType driverType,
            int batchSize,
            int total,
            [EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            // Offset of the next page; a long so it compares directly with the Int64 row count.
            var currentItem = 0L;

            // One connection serves the count query and every page query; it and the count command
            // are disposed when enumeration ends or the caller disposes the iterator early.
            using var connection = await GetConnection(driverType, sqlConnectionString, true, cancellationToken);
            using var command = connection.CreateCommand();

            command.CommandTimeout = timeout;

            if (driverType == DriverType.MariaDb)
                command.CommandText = MariaDbQueries.SoftwareHashAndDeviceIdCount;
            else
                command.CommandText = SqlServerQueries.SoftwareHashAndDeviceIdCount;

            // Runs synchronously; Convert.ToInt64 turns the provider's scalar result into a long.
            var count = Convert.ToInt64(command.ExecuteScalar());
            // A nonzero total caps the export: with 10000 rows in the database and total 2500,
            // count becomes 2500. A total of 0 means export everything counted.
            if (total != default && total < count)
            {
                count = total;
            }

            // A do-while, so the first page query runs even when count is zero and yields a
            // possibly empty table.
            do
            {
                if (_onProgressChanged != null)
                {
                    string message = "";
                    // When total is smaller than one batch, the displayed range uses total as its
                    // width, e.g. 0-300/300 for total 300 and batchSize 1000.
                    if (total != default && total < batchSize)
                    {
                        message = $"Exporting software records {currentItem}-{currentItem + total}/{count}";
                    }
                    else
                    {
                        message = $"Exporting software records {currentItem}-{currentItem + batchSize}/{count}";
                    }
                    // Percentage of rows already exported: after two pages of 1000 out of a count
                    // of 2500 it reports 80.
                    _onProgressChanged(message, (float)currentItem / count * 100);
                }

                // A fresh command per page, since each page carries its own offset and limit
                // parameters; it is disposed in the outer finally before the next page is built.
                var SoftwareCommand = connection.CreateCommand();
                try
                {
                    SoftwareCommand.CommandTimeout = timeout;
                    IDataRowEnumerator softwareTransformEnumerator = null;

                    if (driverType == DriverType.MariaDb)
                    {
                        SoftwareCommand.Parameters.Add(new MySqlConnector.MySqlParameter { ParameterName = WellKnownNames.SqlParameterOffset, Value = currentItem });
                        // Limit is the rows still allowed by total when fewer than a batch remain,
                        // else batchSize. With total 2500 and batchSize 1000 the pages request
                        // 1000, 1000, then 500 at offset 2000. With total 0 every page asks for
                        // batchSize.
                        SoftwareCommand.Parameters.Add(new MySqlConnector.MySqlParameter { ParameterName = WellKnownNames.SqlParameterLimit, Value = total != default && total - currentItem < batchSize ? total - currentItem : batchSize });
                        SoftwareCommand.CommandText = MariaDbQueries.SoftwareHashAndDeviceIdWithOffset;
                    }
                    else
                    {
                        SoftwareCommand.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter { ParameterName = WellKnownNames.SqlParameterOffset, SqlValue = currentItem });
                        SoftwareCommand.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter { ParameterName = WellKnownNames.SqlParameterLimit, SqlValue = total != default && total - currentItem < batchSize ? total - currentItem : batchSize });
                        SoftwareCommand.CommandText = SqlServerQueries.SoftwareHashAndDeviceIdWithOffset;
                    }

                    DbDataReader? softwareReader = null;
                    EtlDataTable? datatable = null;

                    try
                    {
                        // The reader stays open while the caller processes the yielded table and
                        // is disposed only after the caller asks for the next batch or stops.
                        softwareReader = await SoftwareCommand.ExecuteReaderAsync(cancellationToken);

                        // The provider reader is wrapped with transformToEtlDataTypes false,
                        // leaving values in the types the provider returns, which the casts in the
                        // public methods rely on.
                        if (driverType == DriverType.MariaDb)
                            softwareTransformEnumerator = new MariaDbDataRowReaderEnumerator(softwareCommand: (MySqlCommand)SoftwareCommand,
                            reader: (MySqlDataReader)softwareReader, transformToEtlDataTypes: false);
                        else
                            softwareTransformEnumerator = new SqlServerDataRowReaderEnumerator(softwareCommand: (SqlCommand)SoftwareCommand,
                            reader: (SqlDataReader)softwareReader, transformToEtlDataTypes: false);

                        // Columns are added from the enumerator in the order it reports them, so
                        // the table mirrors the page query's result shape.
                        datatable = new EtlDataTable("Software_0", StringComparison.OrdinalIgnoreCase);

                        foreach (var col in softwareTransformEnumerator.Columns)
                        {
                            datatable.Columns.Add(col);
                        }

                        // Every row of the page is buffered into the table before it is yielded,
                        // so memory grows with batchSize rather than with the whole export.
                        while (await softwareTransformEnumerator.ReadAsync(cancellationToken).ConfigureAwait(false))
                        {
                            datatable.Rows.Add(softwareTransformEnumerator.CurrentRow.Clone(datatable));
                        }

                        // Execution pauses here until the consumer requests the next batch; if it
                        // stops instead, the finally blocks below still dispose the reader and
                        // command.
                        yield return datatable;

                        // Advances by total when total is below batchSize, otherwise by a full
                        // batch, even if the page returned fewer rows. For example, pages at 0,
                        // 1000 and 2000 make currentItem 3000, which ends the loop against a count
                        // of 2500.
                        currentItem += total != default && total < batchSize ? total : batchSize;
                    }
                    finally
                    {
                        // Disposing the reader and then the command before the loop continues
                        // means at most one reader is open on the shared connection at a time.
                        if (softwareReader != null)
                            await softwareReader!.DisposeAsync();
                    }
                }
                finally
                {
                    if (SoftwareCommand != null)
                        await SoftwareCommand!.DisposeAsync();
                }
            }
            while (currentItem < count);

            // Reached only when the loop finishes normally; on cancellation, an exception or early
            // disposal, the using declarations dispose the connection instead.
            connection.Close();
        }

        //============================================================
        private async IAsyncEnumerable<EtlDataTable> PrepareDataForExportAsyncInternal(
            string sqlConnectionString,
            int timeout,
            DriverType driverType,
            int batchSize,
            int total,
            [EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            // Pages through software relations exactly like
            // PrepareSoftwareDataForExportAsyncInternal, differing only in the count and list
            // queries, the table name and the progress scale.
            var currentItem = 0L;

            using var connection = await GetConnection(driverType, sqlConnectionString, true, cancellationToken);
            using var command = connection.CreateCommand();

            command.CommandTimeout = timeout;

            if (driverType == DriverType.MariaDb)
                command.CommandText = MariaDbQueries.SoftwareRelationsCount;
            else
                command.CommandText = SqlServerQueries.SoftwareRelationsCount;

            var count = Convert.ToInt64(command.ExecuteScalar());
            if (total != default && total < count)
            {
                count = total;
            }

            do
            {
                if (_onProgressChanged != null)
                {
                    string message = "";
                    if (total != default && total < batchSize)
                    {
                        message = $"Exporting software relation records {currentItem}-{currentItem + total}/{count}";
                    }
                    else
                    {
                        message = $"Exporting software relation records {currentItem}-{currentItem + batchSize}/{count}";
                    }
                    // Scales progress to 0..50 rather than 0..100: after 1000 of 2000 rows it
                    // reports 25.
                    _onProgressChanged(message, (float)currentItem / count * 50);
                }

                var SoftwareCommand = connection.CreateCommand();
                try
                {
                    SoftwareCommand.CommandTimeout = timeout;
                    IDataRowEnumerator softwareTransformEnumerator = null;

                    if (driverType == DriverType.MariaDb)
                    {
                        SoftwareCommand.Parameters.Add(new MySqlConnector.MySqlParameter { ParameterName = WellKnownNames.SqlParameterOffset, Value = currentItem });
                        SoftwareCommand.Parameters.Add(new MySqlConnector.MySqlParameter { ParameterName = WellKnownNames.SqlParameterLimit, Value = total != default && total - currentItem < batchSize ? total - currentItem : batchSize });
                        SoftwareCommand.CommandText = MariaDbQueries.SoftwareRelationsListWithOffset;
                    }
                    else
                    {
                        SoftwareCommand.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter { ParameterName = WellKnownNames.SqlParameterOffset, SqlValue = currentItem });
                        SoftwareCommand.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter { ParameterName = WellKnownNames.SqlParameterLimit, SqlValue = total != default && total - currentItem < batchSize ? total - currentItem : batchSize });
                        SoftwareCommand.CommandText = SqlServerQueries.SoftwareRelationsListWithOffset;
                    }

                    DbDataReader? softwareReader = null;
                    EtlDataTable? datatable = null;

                    try
                    {
                        softwareReader = await SoftwareCommand.ExecuteReaderAsync(cancellationToken);

                        if (driverType == DriverType.MariaDb)
                            softwareTransformEnumerator = new MariaDbDataRowReaderEnumerator(softwareCommand: (MySqlCommand)SoftwareCommand,
                            reader: (MySqlDataReader)softwareReader, transformToEtlDataTypes: false);
                        else
                            softwareTransformEnumerator = new SqlServerDataRowReaderEnumerator(softwareCommand: (SqlCommand)SoftwareCommand,
                            reader: (SqlDataReader)softwareReader, transformToEtlDataTypes: false);

                        datatable = new EtlDataTable("SoftwareRelation_0", StringComparison.OrdinalIgnoreCase);

                        foreach (var col in softwareTransformEnumerator.Columns)
                        {
                            datatable.Columns.Add(col);
                        }

                        while (await softwareTransformEnumerator.ReadAsync(cancellationToken).ConfigureAwait(false))
                        {
                            datatable.Rows.Add(softwareTransformEnumerator.CurrentRow.Clone(datatable));
                        }

                        yield return datatable;

                        // Same advance rule as the other iterator; the loop ends once currentItem
                        // reaches the possibly capped count.
                        currentItem += total != default && total < batchSize ? total : batchSize;
                    }
                    finally
                    {
                        if (softwareReader != null)
                            await softwareReader!.DisposeAsync();
                    }
                }
                finally
                {
                    if (SoftwareCommand != null)
                        await SoftwareCommand!.DisposeAsync();
                }
            }
            while (currentItem < count);

            connection.Close();
        }

        //============================================================
        private static async Task<DbConnection> GetConnection(DriverType driverType, string sqlConnectionString, bool open = true, System.Threading.CancellationToken cancellationToken = default)
        {
            // Chooses MySqlConnector for MariaDB and Microsoft.Data.SqlClient for every other
            // driver type; the caller owns the returned connection and must dispose it.
            DbConnection? connection;
            if (driverType == DriverType.MariaDb)
            {
                connection = new MySqlConnection(sqlConnectionString);
                // With open false the connection is returned unopened; both callers here pass
                // true.
                if (open)
                    await connection.OpenAsync(cancellationToken);
            }
            else
            {
                connection = new Microsoft.Data.SqlClient.SqlConnection(sqlConnectionString);
                if (open)
                    await connection.OpenAsync(cancellationToken);
            }
            return connection;
        }
    }
}
