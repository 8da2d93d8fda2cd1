/*
 * Builds device-to-software link rows from a database and writes them to one CSV file, whose path
 * Execute returns. The exporter's two async streams are read in turn: the first maps each software
 * MD5 hash to a software id, the second maps each hash to the devices carrying it. The two maps
 * are joined on hash, duplicate device/software pairs are dropped, and the result goes to
 * CsvWriterReaderHelper, with LocalSetColumn shaping the table columns. Exporter progress events
 * feed a clamped Progress value that Execute reports after each batch, and on any failure the
 * directories holding known CSV paths are deleted before the exception is rethrown.
 */
using log4net;
using Calsafen.ETL.Lib.Definition.DataTable;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors.Extractor.Enums;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors.Status;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Interfaces;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters.Model;
using Calsafen.GalbeFen.DataHub.Shared.Helpers;
using Calsafen.ETL.Lib.Types;
using System.Data;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Extensions;
using App.Etl.ColumnTypes;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Extractors
{
    public class DeviceAndSoftwareRelationsExtractor : Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors.Extractor.Interfaces.IExtractor
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(DeviceAndSoftwareRelationsExtractor));
        private readonly string _connectionString;
        private readonly IConfiguration _configuration;
        private readonly ITaskStatusReporter _reporter;
        private CancellationToken _cancellationToken;
        /// <summary>
        /// Buffer of links built by Execute; WriteResultsToCsv empties it after each successful
        /// write.
        /// </summary>
        private List<ComputerSoftwareLinks.ComputerSoftwareLink> _computerAppList = new List<ComputerSoftwareLinks.ComputerSoftwareLink>();
        private readonly DriverType _driverType;
        public float Progress { get; set; } = 0;
        /// <summary>
        /// Passed to the CSV helper to say whether a file was already written; it and _csvPath are
        /// set only after the first write.
        /// </summary>
        private bool _csvFileCreated = false;
        private string? _csvPath;
        /// <summary>
        /// Read from JobParameters under the same key "max_batchsize" that BatchSize reads from
        /// TaskParameters, with defaults of 600 and 10000000.
        /// </summary>
        private readonly int _devicesBatchSize;
        public int BatchSize { get; set; }
        private readonly int _scrollSize;
        private readonly DeviceSoftwareRelationsExporter _exporter = new DeviceSoftwareRelationsExporter();
        public List<string> CsvPaths { get; set; } = new List<string>();

        private readonly bool _splitProgress;
        /// <summary>
        /// Offset added to low exporter percentages, and only in split mode, where it becomes 45.
        /// </summary>
        private readonly float _stageProgress = 5;
        /// <summary>
        /// Hash to software id, filled by the first stream; reset at the start of every Execute.
        /// </summary>
        private Dictionary<string, Guid> _softwareIdsByHash = new Dictionary<string, Guid>();
        /// <summary>
        /// Hash to the set of device ids, filled by the second stream; the set keeps each device
        /// once per hash.
        /// </summary>
        private Dictionary<string, HashSet<string>> _deviceIdsByHash = new Dictionary<string, HashSet<string>>();

        public DeviceAndSoftwareRelationsExtractor(IConfiguration configuration, TaskToExecutePayLoad taskToExecutePayLoad,
            ITaskStatusReporter reporter, CancellationToken cancellationToken, bool splitProgress = false)
        {
            _configuration = configuration;
            _reporter = reporter;
            _cancellationToken = cancellationToken;
            _splitProgress = splitProgress;

            //Init progress
            if (_splitProgress)
            {
                // In split mode this run covers the upper half of an overall bar, so it starts at
                // 50 and shifts exporter values by 45.
                _stageProgress = 45;
                Progress = 50;
            }

            // Only "mysql" or "mariadb", in any casing, select MySql; any other value, including a
            // missing one, selects SqlServer.
            _driverType = (taskToExecutePayLoad.JobParameters.GetString("drivertype")?.ToLowerInvariant()) switch
            {
                "mysql" or "mariadb" => DriverType.MySql,
                _ => DriverType.SqlServer
            };
            _connectionString = taskToExecutePayLoad.JobParameters.GetString("ConnectionString");
            if (string.IsNullOrEmpty(_connectionString))
            {
                // Thrown when the connection string is null or empty, so nothing is queried
                // without one.
                throw new InvalidOperationException("Server address is not set.");
            }

            _devicesBatchSize = taskToExecutePayLoad.JobParameters.GetInt("max_batchsize", 600);
            BatchSize = taskToExecutePayLoad.TaskParameters.GetInt("max_batchsize", 10000000);
            _scrollSize = taskToExecutePayLoad.TaskParameters.GetInt("max_scrollsize", 10000);

            _exporter.OnLogInfoChanged += message =>
            {
                _log.Info(message);
            };
            _exporter.OnProgressChanged += (message, percentage) =>
            {
                _log.Info(message);
                // Only values at or below the offset are shifted, so in split mode an exporter 20
                // becomes 65, while 60 stays 60.
                if (_splitProgress && percentage <= _stageProgress)
                    percentage = percentage + _stageProgress;

                // Progress never goes down, and a new value is kept within 5 to 90. For example,
                // Progress 50 with an event of 95 gives 90, and Progress 0 with an event of 3
                // gives 5.
                Progress = Progress > percentage ? Progress : percentage < 5 ? 5 : percentage > 90 ? 90 : percentage;
            };
        }

        #region Execute

        public async Task<IList<string>> Execute()
        {
            // Fails before any database work when cancellation was already requested.
            _cancellationToken.ThrowIfCancellationRequested();

            try
            {
                // Both maps are rebuilt here so a second Execute on the same instance does not mix
                // in older results.
                _softwareIdsByHash = new Dictionary<string, Guid>();
                _deviceIdsByHash = new Dictionary<string, HashSet<string>>();
                var addedLinks = new HashSet<(string DeviceId, Guid SoftwareId)>();

                // First pass: TryAdd keeps the first software id seen for a hash and ignores later
                // rows with the same hash.
                await foreach (var softwareBatch in LoadDataFromDatabaseAsync().WithCancellation(_cancellationToken))
                {
                    if (_cancellationToken.IsCancellationRequested)
                    {
                        // Cancellation inside the loop throws a plain Exception, which the catch
                        // below handles like any other failure.
                        throw new Exception("The operation was cancelled.");
                    }

                    await _reporter.ReportProgressAsync(Progress).ConfigureAwait(false);

                    foreach (var software in softwareBatch)
                    {
                        _softwareIdsByHash.TryAdd(software.SoftwareMd5Hash, software.SoftwareId);
                    }
                }

                // Second pass, run after the first has finished, which collects the devices for
                // each hash.
                await foreach (var softwareBatch in LoadSoftwareDataFromDatabase().WithCancellation(_cancellationToken))
                {
                    if (_cancellationToken.IsCancellationRequested)
                    {
                        throw new Exception("The operation was cancelled.");
                    }

                    await _reporter.ReportProgressAsync(Progress).ConfigureAwait(false);

                    foreach (var software in softwareBatch)
                    {
                        if (_deviceIdsByHash.ContainsKey(software.SoftwareMd5Hash))
                        {
                            _deviceIdsByHash[software.SoftwareMd5Hash].Add(software.DeviceId);
                        }
                        else
                        {
                            _deviceIdsByHash.Add(software.SoftwareMd5Hash, new HashSet<string> { software.DeviceId });
                        }
                    }
                }

                // Join step: only hashes found in both maps yield links. For example, hash H with
                // software id G and devices {A, B} gives (A, G) and (B, G).
                foreach (var (key, value) in _softwareIdsByHash)
                {
                    if (_deviceIdsByHash.ContainsKey(key))
                    {
                        foreach (var deviceId in _deviceIdsByHash[key])
                        {
                            var linkKey = (deviceId, value);
                            // Two hashes can map to the same software id, so this set keeps a
                            // device/software pair from being added twice.
                            if (!addedLinks.Contains(linkKey))
                            {
                                _computerAppList.Add(new ComputerSoftwareLinks.ComputerSoftwareLink
                                {
                                    ComputerId = deviceId,
                                    SoftwareId = value
                                });
                                addedLinks.Add(linkKey);
                            }
                        }
                    }
                }

                // With the default threshold of 0 a file is written only when at least one link
                // exists; otherwise _csvPath keeps whatever value it already had.
                await WriteResultsToCsv().ConfigureAwait(false);

                List<string> result = new List<string>() { _csvPath! };
                return result;

            }
            catch
            {
                // Cleanup removes, recursively, the whole directory that holds each known CSV
                // path, not just the file. Errors here are swallowed so that the original
                // exception is still thrown.
                try
                {
                    var allCsvPaths = new List<string>();
                    // If and method already passed in list lets add them into list to cleanup
                    allCsvPaths.AddRange(CsvPaths);
                    if (_csvPath != null)
                    {
                        allCsvPaths.Add(_csvPath);
                    }

                    foreach (var csvPath in allCsvPaths)
                    {
                        try
                        {
                            var directory = Path.GetDirectoryName(csvPath);
                            if (Directory.Exists(directory))
                            {
                                Directory.Delete(directory, true);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }

                // A bare rethrow keeps the original exception and its stack trace for the caller.
                throw;
            }
        }
        #endregion
        #region Data Access LOGIC

        /// <summary>
        /// Both loaders pass the same connection, batch sizes and driver with a starting offset of
        /// 0; they differ only in which exporter method builds the rows.
        /// </summary>
        private IAsyncEnumerable<IEnumerable<SoftwareRow>> LoadDataFromDatabaseAsync() 
        {
            return _exporter.PrepareDataForExportAsync(_connectionString, _devicesBatchSize, _driverType, BatchSize, 0,
                _cancellationToken);
        }
        private IAsyncEnumerable<IEnumerable<SoftwareRow>> LoadSoftwareDataFromDatabase() 
        {
            return _exporter.PrepareSoftwareDataForExportAsync(_connectionString, _devicesBatchSize, _driverType, BatchSize, 0,
                _cancellationToken);
        }

        /// <summary>
        /// Writes the buffer only when it holds more than countToWrite links. It then records the
        /// file path, marks the file as created and clears the buffer.
        /// </summary>
        private async Task WriteResultsToCsv(int countToWrite = 0)
        {
            if (_computerAppList.Count > countToWrite)
            {
                var file = await CsvWriterReaderHelper.WriteRecordsAsync(_computerAppList, "DeviceSoftwareRelationsRow", _csvFileCreated, _csvPath!,
                        _cancellationToken, _configuration.TemporaryFilesDirectory, LocalSetColumn).ConfigureAwait(false);
                _csvPath = file.FullName;
                _csvFileCreated = true;
                _computerAppList.Clear();
            }
        }

        #endregion
        #region Local data handlers
        /// <summary>
        /// Column callback given to the CSV helper. It affects only the
        /// "DeviceSoftwareRelationsRow" table, taking types from ColumnTypeMaps when the column
        /// name is listed there.
        /// </summary>
        private void LocalSetColumn(EtlDataTable table, EtlDataColumn column)
        {
            IDictionary<string, EtlColumnDataType>? vocabulary = null;
            if (table.TableName == "DeviceSoftwareRelationsRow")
            {
                vocabulary = ColumnTypeMaps.DeviceSoftwareRelationsRow;
                if (column.ColumnName == nameof(ComputerSoftwareLinks.ComputerSoftwareLink.ComputerId) || column.ColumnName == nameof(ComputerSoftwareLinks.ComputerSoftwareLink.SoftwareId))
                {
                    // A device links to many software entries and a software entry links to many
                    // devices, so both id columns are indexed and non-null but not unique.
                    column.IsUnique = false;
                    column.IsNullable = false;
                    column.IsIndexed = true;
                }
            }

            if (vocabulary != null && vocabulary.TryGetValue(column.ColumnName, out var type))
            {
                column.DataType = type;
            }
        }
        #endregion
    }
}
