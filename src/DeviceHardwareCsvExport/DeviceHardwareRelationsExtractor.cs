/*
 * Streams device-to-hardware matches from a SQL Server or MariaDB database in batches, turns them
 * into ComputerHardware rows and writes them to a CSV file under the temporary files directory.
 * The constructor reads job and task parameters and routes exporter events to logging and to a
 * clamped progress value. Execute pulls each batch, buffers its rows in _data and flushes the
 * buffer to file once it holds more rows than the record limit, then flushes whatever remains at
 * the end. After the first write, each later write is given the stored file path and the created
 * flag. On any failure, the directories of the cleanup paths and of the output file are deleted
 * before the exception is rethrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Calsafen.ETL.Lib.Definition.DataTable;
using Calsafen.ETL.Lib.Types;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors.Extractor.Enums;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors.Extractor.Interfaces;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors.Status;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Interfaces;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters.Model;
using Calsafen.GalbeFen.DataHub.Shared.Helpers;
using log4net;
using App.Etl.ColumnTypes;
using ComputerHardwareRecords;

namespace DeviceHardwareCsvExport
{
    /// <summary>
    /// Export HardwareIDs to DHF.
    /// </summary>
    internal class DeviceHardwareRelationsExtractor : IExtractor
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(DeviceHardwareRelationsExtractor));
        /// <summary>
        /// Null until the first flush; from then on it holds the path returned by the CSV writer
        /// and is passed back on each later write.
        /// </summary>
        private string _filePath;
        private bool _fileCreated;
        private readonly DriverType _driverType;
        private readonly int _timeout;
        private readonly int _maxFileSize;
        private readonly int _maxRecordCount;
        private readonly string _connectionString;
        private readonly IConfiguration _configuration;
        private readonly ITaskStatusReporter _statusReporter;
        private CancellationToken _jobCancellationToken;
        private readonly DeviceHardwareRelationsExporter _exporter;
        /// <summary>
        /// Buffer of rows waiting to be written; ExportToDHF empties it after every successful
        /// write.
        /// </summary>
        private List<ComputerHardware> _data;
        private List<string> _paths;
        private float _progress;

        private DriverType DriverType => _driverType;
        private int Timeout => _timeout;
        private int MaxFileSize => _maxFileSize;
        private string ConnectionString => _connectionString;

        public int GetMaxRecords() => _maxRecordCount;

        public List<string> GetCleanupPaths() => _paths;

        public void SetCleanupPaths(List<string> paths)
        {
            _paths = paths;
        }

        public float GetProgressPercent() => _progress;

        public void SetProgressPercent(float value)
        {
            _progress = value;
        }

        /// <summary>
        /// Exports HardwareIDs to DHF
        /// </summary>
        /// <param name="configuration">Configuration object contains TemporaryFilesDirectory path.</param>
        /// <param name="collectorTask">Information about executed collector task.</param>
        /// <param name="statusReporter">Object used to report progress updates to AG service.</param>
        /// <param name="cancellationToken">Cancellation token indicating cancelled operation.</param>
        public DeviceHardwareRelationsExtractor(IConfiguration configuration, TaskToExecutePayLoad collectorTask, ITaskStatusReporter statusReporter, CancellationToken cancellationToken)
        {
            _configuration = configuration;
            _statusReporter = statusReporter;
            _jobCancellationToken = cancellationToken;
            // Defaults apply when a parameter is absent: 600 seconds of SQL timeout, 10,000,000
            // records per flush and 10,000 MB of file size.
            _timeout = JsonHelper.GetInt(collectorTask.JobParameters, ParameterNames.SqlTimeoutSec, 600);
            _maxRecordCount = JsonHelper.GetInt(collectorTask.TaskParameters, ParameterNames.FileExportMaxRecordCount, 10_000_000);
            _maxFileSize = JsonHelper.GetInt(collectorTask.TaskParameters, ParameterNames.FileExportMaxSizeMb, 10_000);
            SetCleanupPaths(new());
            // The value is lowercased, so "MySQL" and "MariaDB" both choose MariaDb; a missing or
            // other value falls back to SqlServer.
            var driverType = JsonHelper.GetString(collectorTask.JobParameters, "drivertype", null)?.ToLowerInvariant();
            if (driverType == "mysql" || driverType == "mariadb")
                _driverType = DriverType.MariaDb;
            else
                _driverType = DriverType.SqlServer;
            _connectionString = JsonHelper.GetString(collectorTask.JobParameters, ParameterNames.ConnectionString, null);

            if (String.IsNullOrEmpty(ConnectionString))
                throw new InvalidOperationException("Empty connection string!");

            _exporter = new();
            _exporter.OnLogInfoChanged += message => Logger.Info(message);
            _exporter.OnProgressChanged += (message, p) =>
            {
                Logger.Info(message);
                // Progress never moves backwards and stays between 5 and 90: with 40 stored, a
                // report of 30 keeps 40; with 0 stored, a report of 2 becomes 5; a report of 95
                // becomes 90.
                SetProgressPercent(GetProgressPercent() > p ? GetProgressPercent() : p < 5f ? 5f : p > 90f ? 90f : p);
            };
            _data = new();
        }

        /// <summary>
        /// Execute hardware relations exporter for devices.
        /// </summary>
        public async Task<IList<string>> Execute()
        {
            _jobCancellationToken.ThrowIfCancellationRequested();

            try
            {
                // The token is also handed to the batch source, so cancellation can stop the
                // enumeration between batches.
                await foreach (var deviceRun in GetMatchingBatches().WithCancellation(_jobCancellationToken))
                {
                    if (_jobCancellationToken.IsCancellationRequested)
                        throw new Exception("Cancelled");

                    // Progress is reported before the batch is processed, so it reflects the
                    // batches already handled.
                    await _statusReporter.ReportProgressAsync(GetProgressPercent()).ConfigureAwait(false);

                    // A ConcurrentBag is used because Parallel.ForEach adds from several threads
                    // at once; the rows end up in no fixed order.
                    var matches = new ConcurrentBag<ComputerHardware>();
                    Parallel.ForEach(deviceRun, match =>
                    {
                        // Matches with no device id are logged and skipped rather than written
                        // with an empty ComputerId.
                        if (String.IsNullOrEmpty(match.DeviceId))
                        {
                            Logger.Error($"Device is not");
                            Logger.Error($"HardwareId={match.HardwareId}");
                            return;
                        }

                        matches.Add(new ComputerHardware()
                        {
                            ComputerId = match.DeviceId,
                            HardwareId = match.HardwareId
                        });
                    });
                    _data.AddRange(matches);

                    // Writes only when the buffer holds more than the record limit: with a limit
                    // of 10,000,000, a buffer of 10,000,000 rows waits, 10,000,001 rows are
                    // written.
                    await ExportToDHF(GetMaxRecords()).ConfigureAwait(false);
                }

                // A limit of 0 flushes any remaining rows, however few.
                await ExportToDHF().ConfigureAwait(false);

                // If no row was ever written, the list holds a single null path.
                return new List<string>() { _filePath };
            }
            catch
            {
                try
                {
                    // Each entry leads to its whole containing directory being deleted
                    // recursively, not just the file itself.
                    var filePathsToDelete = new List<string>();
                    filePathsToDelete.AddRange(GetCleanupPaths());
                    if (_filePath != null)
                        filePathsToDelete.Add(_filePath);

                    foreach (var filePath in filePathsToDelete)
                    {
                        try
                        {
                            // Errors for one path are swallowed so the remaining directories are
                            // still attempted.
                            var directory = Path.GetDirectoryName(filePath);
                            if (Directory.Exists(directory))
                                Directory.Delete(directory, true);
                        }
                        catch
                        {
                            //do nothing, can't do much
                        }
                    }
                }
                catch
                {
                }

                // Rethrows the original exception with its stack trace once cleanup has been
                // attempted.
                throw;
            }
        }

        private IAsyncEnumerable<IEnumerable<DeviceHardwareMatching>> GetMatchingBatches()
        {
            return _exporter.PrepareDataForExportAsync(ConnectionString, Timeout, DriverType, GetMaxRecords(), 0, _jobCancellationToken);
        }

        /// <summary>
        /// Makes etl to create File
        /// </summary>
        private async Task ExportToDHF(int countToWrite = 0)
        {
            // With countToWrite 0 this only skips an empty buffer.
            if (_data.Count <= countToWrite)
                return;

            FileInfo file = await CsvWriterReaderHelper.WriteRecordsAsync(_data, FileNameColumns.DeviceHardware, _fileCreated, _filePath, _jobCancellationToken, _configuration.TemporaryFilesDirectory, TableColumnDefinitionCallback).ConfigureAwait(false);

            // Records the file and marks it created so the next flush gets this path and a true
            // flag.
            _filePath = file.FullName;
            _fileCreated = true;
            // Clearing only after a successful write keeps the rows in the buffer if writing
            // throws.
            _data.Clear();
        }

        /// <summary>
        /// Callback from AG used to make changes in the ETL table before writing.
        /// This callback is called before writing each table to AG.
        /// </summary>
        private void TableColumnDefinitionCallback(EtlDataTable table, EtlDataColumn column)
        {
            IDictionary<string, EtlColumnDataType> schema = null;
            EtlColumnDataType type;
            // Only the device-hardware table gets a schema and column flags; columns of any other
            // table are left unchanged.
            if (table.TableName == FileNameColumns.DeviceHardware)
            {
                schema = ColumnTypeMaps.DeviceHardwareRelationsRow;
                switch (column.ColumnName)
                {
                    case "ComputerId":
                    case "HardwareId":
                        // Both id columns are required and indexed but not unique, since one
                        // computer can have many hardware ids and one hardware id can belong to
                        // many computers.
                        column.IsUnique = false;
                        column.IsNullable = false;
                        column.IsIndexed = true;
                        break;
                }
            }

            // A column type from the map replaces the inferred type; columns missing from the map
            // keep theirs.
            if (schema != null && schema.TryGetValue(column.ColumnName, out type))
            {
                column.DataType = type;
            }
        }
    }
}
