using MySqlConnector;
using Calsafen.ETL.Lib.Adapters.Implementation.MariaDb;
using Calsafen.ETL.Lib.Adapters.Implementation.SqlServer;
using Calsafen.ETL.Lib.Adapters;
using Calsafen.ETL.Lib.Definition.DataTable;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors.Extractor.Enums;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Constants;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters.Model;
using Microsoft.Data.SqlClient;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters;

/// <summary>
/// Handles device-hardware relational data export
/// </summary>
public class DeviceHardwareRelationsExporter
{
    /// <summary>
    /// progress is a percentage from 0 to 100 of the rows counted before paging.
    /// </summary>
    public delegate void ProgressInfoDelegate(string message, float progress);
    public delegate void LogInfoDelegate(string message);

    private ProgressInfoDelegate? _progressDelegate;
    private LogInfoDelegate? _logDelegate;

    /// <summary>
    /// Progress notification delegate.
    /// </summary>
    public ProgressInfoDelegate? OnProgressChanged { get => _progressDelegate; set => _progressDelegate = value; }

    /// <summary>
    /// Logging notification delegate.
    /// </summary>
    public LogInfoDelegate? OnLogInfoChanged { get => _logDelegate; set => _logDelegate = value; }

    /// <summary>
    /// Prepares device-hardware data from <paramref name="sqlConnectionString"/> for export
    /// </summary>
    /// <param name="sqlConnectionString">collector's SQL connection string</param>
    /// <param name="timeout">SQL command timeout</param>
    /// <param name="driverType">Driver type that is used to resolve the collector's underlying SQL connection pool and executors</param>
    /// <param name="batchSize">Max rows to fetch.</param>
    /// <param name="cancellationToken">External cancellation token; user cancellation requests should be passed through this argument</param>
    public async IAsyncEnumerable<IEnumerable<DeviceHardwareMatching>> PrepareDataForExportAsync(string sqlConnectionString, int timeout, DriverType driverType, int batchSize, int total, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        // Each yielded list matches one page from Core. A total of 0 means no cap.
        await foreach (var table in Core(sqlConnectionString, timeout, driverType, batchSize, total, cancellationToken).WithCancellation(cancellationToken))
        {
            _logDelegate?.Invoke($"Found: {table.Rows?.Count ?? 0}");
            var data = new List<DeviceHardwareMatching>();

            foreach (var row in table.Rows)
            {
                Guid hwId;
                // SQL Server returns HardwareId as a Guid, MariaDB as text that must parse. A
                // malformed value throws, and so does a DBNull in either column.
                if (driverType == DriverType.SqlServer)
                {
                    hwId = (Guid)row["HardwareId"];
                }
                else
                {
                    hwId = Guid.Parse((string)row["HardwareId"]);
                }

                var hwDevice = new DeviceHardwareMatching
                {
                    DeviceId = (string)row["DeviceId"],
                    HardwareId = hwId
                };
                data.Add(hwDevice);
            }

            yield return data;
        }
    }

    /// <summary>
    /// Performes the extraction operation from <paramref name="sqlConnectionString"/>. Returns parts of the resultset with max rows set by <paramref name="batchSize"/>.
    /// <para/>
    /// External <paramref name="cancellationToken"/> is propagated to the SQL connection and command, it represents user cancellation requests.
    /// </summary>
    /// <param name="sqlConnectionString">collector's SQL connection string</param>
    /// <param name="timeout">SQL command timeout</param>
    /// <param name="driverType">Driver type that is used to resolve the collector's underlying SQL connection pool and executors</param>
    /// <param name="batchSize">Max rows to fetch.</param>
    /// <param name="cancellationToken">External cancellation token; user cancellation requests should be passed through this argument</param>
    private async IAsyncEnumerable<EtlDataTable> Core(string sqlConnectionString, int timeout, DriverType driverType, int batchSize, int total, [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        // offset is long so it can be compared with the 64-bit row count.
        var offset = 0L;

        using DbConnection sqlConnection = await GetOpenedConnectionAsync(driverType, sqlConnectionString, cancellationToken: cancellationToken);
        using DbCommand command = sqlConnection.CreateCommand();

        command.CommandTimeout = timeout;
        if (driverType == DriverType.MariaDb)
        {
            command.CommandText = MariaDbQueries.HardwareTransformationRelationsCount;
        }
        else
        {
            command.CommandText = SqlServerQueries.HardwareTransformationRelationsCount;
        }

        // Rows are counted once before paging, so rows added during the export are not fetched.
        var total64 = Convert.ToInt64(command.ExecuteScalar());

        // total caps the count. For example, total 500 against 2,000 rows reads 500 rows. A count
        // of 0 skips the loop, so the progress division below never divides by zero.
        if (total != 0 && total < total64)
        {
            total64 = total;
        }

        while (offset < total64)
        {
            // The reported percent is offset / count × 100, so the last value stays below 100. For
            // example, offset 9,000 of 10,000 reports 90.
            _progressDelegate?.Invoke($"Loading entries {offset}-{offset + (total != 0 && total < batchSize ? total : batchSize)}/{total64}", offset / (float)total64 * 100);

            await using DbCommand viewCommand = sqlConnection.CreateCommand();

            viewCommand.CommandTimeout = timeout;
            IDataRowEnumerator enumerator;
            if (driverType == DriverType.MariaDb)
            {
                viewCommand.CommandText = MariaDbQueries.HardwareRelationsListWithOffset;
                viewCommand.Parameters.Add(new MySqlParameter { ParameterName = WellKnownNames.SqlParameterOffset, Value = offset });
                // Only the remaining rows are requested once fewer than a batch are left. With
                // total 500 and batchSize 200, the pages are 0/200, 200/200 and 400/100.
                viewCommand.Parameters.Add(new MySqlParameter { ParameterName = WellKnownNames.SqlParameterLimit, Value = total != 0 && total - offset < batchSize ? total - offset : batchSize });
            }
            else
            {
                viewCommand.CommandText = SqlServerQueries.HardwareRelationsListWithOffset;
                viewCommand.Parameters.Add(new SqlParameter { ParameterName = WellKnownNames.SqlParameterOffset, SqlValue = offset });
                viewCommand.Parameters.Add(new SqlParameter { ParameterName = WellKnownNames.SqlParameterLimit, SqlValue = total != 0 && total - offset < batchSize ? total - offset : batchSize });
            }

            // The reader stays open while the caller handles the yielded table and is disposed
            // when enumeration resumes or stops.
            await using DbDataReader viewReader = await viewCommand.ExecuteReaderAsync(cancellationToken);

            if (driverType == DriverType.MariaDb)
            {
                enumerator = new MariaDbDataRowReaderEnumerator((MySqlCommand)viewCommand, (MySqlDataReader)viewReader, false);
            }
            else
            {
                enumerator = new SqlServerDataRowReaderEnumerator((SqlCommand)viewCommand, (SqlDataReader)viewReader, false);
            }

            // The table name is "Devices", and column lookups ignore case.
            var result = new EtlDataTable("Devices", StringComparison.OrdinalIgnoreCase);
            foreach (var column in enumerator.Columns)
            {
                result.Columns.Add(column);
            }

            while (await enumerator.ReadAsync(cancellationToken).ConfigureAwait(false))
            {
                // Each row is cloned into the new table, so the yielded table does not depend on
                // the reader.
                result.Rows.Add(enumerator.CurrentRow.Clone(result));
            }

            yield return result;

            // Advances by the capped total when it is smaller than a batch, which ends the loop
            // after one page.
            offset += total != 0 && total < batchSize ? total : batchSize;
        }

        // Reached only when enumeration runs to the end. Otherwise the using declarations dispose
        // the connection.
        sqlConnection.Close();
    }

    /// <summary>
    /// Opens a connection to the collector's database using <paramref name="sqlConnectionString"/> and <paramref name="driverType"/> settings.
    /// </summary>
    /// <param name="driverType">Driver type that is used to resolve the collector's underlying SQL connection pool and executors</param>
    /// <param name="sqlConnectionString">SQL connection string</param>
    /// <param name="open">Should the connection be opened?</param>
    /// <param name="cancellationToken">External cancellation token; user cancellation requests should be passed through this argument</param>
    /// <returns>Opened SQL connection</returns>
    private static async Task<DbConnection> GetOpenedConnectionAsync(DriverType driverType, string sqlConnectionString, bool open = true, CancellationToken cancellationToken = default)
    {
        // With open set to false, the connection is returned unopened.
        DbConnection connection;

        if (driverType == DriverType.MariaDb)
        {
            connection = new MySqlConnection(sqlConnectionString);
            if (open)
            {
                await connection.OpenAsync(cancellationToken);
            }
        }
        else
        {
            connection = new SqlConnection(sqlConnectionString);
            if (open)
            {
                await connection.OpenAsync(cancellationToken);
            }
        }

        return connection;
    }
}
