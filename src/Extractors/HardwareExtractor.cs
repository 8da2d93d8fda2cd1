/*
 * Reads hardware rows from a local database in batches, identifies each row against a remote
 * catalog API, and writes the enriched results to a set of temporary CSV tables. Execute pulls
 * batches from HardwareExporter and sends each batch as fingerprints to the IdentifyHardware
 * endpoint. For every returned match it builds hardware, manufacturer, property, UNSPSC and
 * summary records, and uses the processed* dictionaries and sets, which live for the whole run, to
 * give a repeated catalog entity one local ID and one row. The record lists act as buffers: the
 * CheckFor*CsvFlush methods write a list out once it passes a threshold, clear it and keep the
 * file path for the next write. After the last batch the remaining buffers and the ignore reasons
 * are written and the file paths are returned. On any failure the directories holding those files
 * are deleted and the exception is rethrown.
 */
using App.Etl.ColumnTypes;
using DateFormatting;
using UnspscCatalog;
using HardwareProperties;
using HardwarePropertyValues;
using HardwareSummaries;
using HardwareUnspscLinks;
using IgnoreReasons;
using WebApiClient;
using Newtonsoft.Json.Linq;
using Manufacturers;
using Calsafen.ETL.Lib.Definition.DataTable;
using Calsafen.ETL.Lib.Types;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors.Extractor.Enums;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors.Extractor.Interfaces;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors.Status;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Interfaces;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Constants;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Hardware;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Tables.Hardware;
using Calsafen.GalbeFen.DataHub.Shared.Helpers;
using System.Collections.Concurrent;
using System.Net;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Extractors
{
    /// <summary>
    /// The instance holds all deduplication state for one run in its fields, so an ID assigned
    /// while processing an early batch is reused when the same catalog model, product,
    /// manufacturer, property or UNSPSC key appears in a later batch.
    /// </summary>
    public class HardwareExtractor : IExtractor
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(HardwareExtractor));

        private readonly string ConnectionString;
        private readonly IConfiguration _configuration;
        private readonly TaskToExecutePayLoad _taskToExecutePayLoad;
        private readonly HardwareExporter _hardwareExporter;
        private readonly ITaskStatusReporter _reporter;
        private CancellationToken _cancellationToken;

        private readonly string CatalogDbName;
        private readonly string ApiBaseUrl;
        private readonly int ApiTimeout;
        private readonly int sqlTimeout;
        private readonly DriverType DriverType;

        /// <summary>
        /// Written only by the exporter's progress callback set up in the constructor, and read
        /// when progress is reported at the start of each batch.
        /// </summary>
        private float progress_percentage;
        public float Progress
        {
            get => progress_percentage;
            set => progress_percentage = value;
        }

        /// <summary>
        /// Read from the MaxParallelism task parameter (default 10000), but Execute uses it only as
        /// the buffer size: a record list is flushed to CSV once it holds more entries than this.
        /// </summary>
        private readonly int MaxParallelism;
        public int FingerprintsBatchSize => fingerprintsBatchSize;
        /// <summary>
        /// Number of hardware rows per batch requested from the exporter, which is also the number
        /// of fingerprints per API call. The skip warning in Execute also quotes it.
        /// </summary>
        private readonly int fingerprintsBatchSize;
        /// <summary>
        /// Passed straight through to the exporter together with the fingerprint batch size;
        /// defaults to 0 when the task parameter is absent.
        /// </summary>
        private readonly int BatchSize;
        private readonly bool TestRun;

        /// <summary>
        /// When true, a failed identification request is only logged and its batch is skipped. When
        /// false, the failure is rethrown as an Exception carrying the API's error message, which
        /// ends the run.
        /// </summary>
        private readonly bool ShouldRaiseException;

        /// <summary>
        /// Each path is null until the first flush of its table. After that it holds the file
        /// returned by that flush and is handed back to every later flush of the same table.
        /// </summary>
        private string hardwareCsvPath;
        private string manufacturerCsvPath;
        private string hardwareUnspscCsvPath;
        private string unspscCsvPath;
        private string hardwarePropertyMappingCsvPath;
        private string hardwarePropertyCsvPath;
        private string unusedHardwareCsvPath;
        private string unusedHardwareMappingCsvPath;

        /// <summary>
        /// Pending rows per output table. They are filled while matches are processed and emptied
        /// by the matching CheckFor*CsvFlush method once written.
        /// </summary>
        private readonly List<HardwareRecord> hardwareRecords;
        private readonly List<UnspscEntry> unspscRecords;
        private readonly List<HardwarePropertyValue> hardwarePropertyRecords;
        private readonly List<Manufacturer> manufacturerRecords;
        private readonly List<HardwareUnspscLink> hardwareUnspscRecords;
        private readonly List<HardwareProperty> propertyRecords;
        private readonly List<HardwareSummary> unusedHardwareMappingRecords;

        /// <summary>
        /// Maps a catalog model ID to the local HardwareId created for it. A model seen again in
        /// any later match reuses that HardwareId instead of producing a second hardware row.
        /// </summary>
        private readonly Dictionary<Guid, Guid> processedModels;
        /// <summary>
        /// Same role as processedModels, but for product-level matches, keyed by the catalog
        /// product ID.
        /// </summary>
        private readonly Dictionary<Guid, Guid> processedHardwareProducts;
        /// <summary>
        /// UNSPSC keys already buffered, so each UNSPSC entry row is written once per run however
        /// many hardware items refer to it.
        /// </summary>
        private readonly HashSet<string> processedUnspscRecords;
        /// <summary>
        /// Keyed by UNSPSC key, holding the hardware IDs already linked to that key, so each (key,
        /// hardware) link row is written once.
        /// </summary>
        private readonly Dictionary<string, HashSet<Guid>> processedUnspscRecordsPerHardware;
        /// <summary>
        /// Maps a catalog manufacturer ID to the local ManufacturerId generated for it, so every
        /// hardware record of one manufacturer points at the same manufacturer row.
        /// </summary>
        private readonly Dictionary<Guid, Guid> processedManufacturer;
        private readonly HashSet<Guid> processedUnspscClasses;
        /// <summary>
        /// Maps a spec property name to its generated PropertyId. It uses the default string
        /// comparer, so names that differ only in case become separate properties.
        /// </summary>
        private readonly Dictionary<string, Guid> processedHardwareProperties;
        /// <summary>
        /// Receives the ID of every summary row written. Execute only reads it for the count it
        /// logs at the end.
        /// </summary>
        private readonly HashSet<Guid> processedHardwareSummaries;

        private readonly HttpApiClient apiClient;

        /// <summary>
        /// Each flag starts false and is set after the first flush of its table. Its value is
        /// passed to WriteRecordsAsync so the writer can tell a first write from a later write to
        /// the same path.
        /// </summary>
        private bool _firstHardwareWrite = false;
        private bool _firstUnspscWrite = false;
        private bool _firstHardwareUnspscWrite = false;
        private bool _firstManufacturerWrite = false;
        private bool _firstHardwarePropertyMappingWrite = false;
        private bool _firstHardwarePropertyWrite = false;
        private bool _firstUnusedMappingsWrite = false;

        /// <summary>
        /// Lists the tables in a fixed order. An entry stays null for any table that was never
        /// flushed, which is why callers filter out nulls.
        /// </summary>
        private string[] AllCsvPaths => new string[] { hardwareCsvPath, manufacturerCsvPath, unspscCsvPath, hardwareUnspscCsvPath, hardwarePropertyMappingCsvPath, hardwarePropertyCsvPath, unusedHardwareMappingCsvPath, unusedHardwareCsvPath };

        public List<string> CsvPaths { get; set; }

        /// <summary>
        /// Reads job and task parameters, validates the required ones, wires up the exporter and
        /// creates the API client. Any exception from here means no instance exists and no files
        /// have been written.
        /// </summary>
        public HardwareExtractor(IConfiguration configuration, TaskToExecutePayLoad taskToExecutePayLoad, int sqlTimeout, ITaskStatusReporter reporter, CancellationToken cancellationToken)
        {
            _configuration = configuration;
            _taskToExecutePayLoad = taskToExecutePayLoad;
            _reporter = reporter;
            _cancellationToken = cancellationToken;

            CsvPaths = new List<string>();

            // Only "mysql" or "mariadb", compared case-insensitively, select MariaDb. A missing or
            // any other value falls through to SqlServer.
            string driverType = JsonHelper.GetString(taskToExecutePayLoad.JobParameters, "drivertype", null)?.ToLowerInvariant();
            if (driverType == "mysql" || driverType == "mariadb")
            {
                this.DriverType = DriverType.MariaDb;
            }
            else
            {
                this.DriverType = DriverType.SqlServer;
            }

            // Config
            ConnectionString = JsonHelper.GetString(taskToExecutePayLoad.JobParameters, "ConnectionString", null);
            // Defaults are used when a parameter is absent: SQL timeout 5, API timeout 300, flush
            // threshold 10000, batchSize 0, and TestRun and raiseException off.
            this.sqlTimeout = JsonHelper.GetInt(taskToExecutePayLoad.JobParameters, "SQLTimeout", 5);
            CatalogDbName = JsonHelper.GetString(taskToExecutePayLoad.JobParameters, "CatalogDbName", null);
            ApiBaseUrl = JsonHelper.GetString(taskToExecutePayLoad.JobParameters, "APIBaseUrl", null);
            ApiTimeout = JsonHelper.GetInt(taskToExecutePayLoad.JobParameters, "APITimeout", 300);
            MaxParallelism = JsonHelper.GetInt(taskToExecutePayLoad.TaskParameters, "MaxParallelism", 10000);
            fingerprintsBatchSize = JsonHelper.GetInt(taskToExecutePayLoad.TaskParameters, "FingerprintBatchSize", TaskConfigs.PagingOffsetDefaultForHardware);
            BatchSize = JsonHelper.GetInt(taskToExecutePayLoad.TaskParameters, "batchSize", 0);
            TestRun = JsonHelper.GetBool(taskToExecutePayLoad.TaskParameters, "TestRun", false);
            ShouldRaiseException = JsonHelper.GetBool(_taskToExecutePayLoad.TaskParameters, "raiseException", false);

            // The checks run after all parameters are read, so an empty connection string, catalog
            // DB name or API base URL is rejected before the exporter or API client is built.
            if (string.IsNullOrEmpty(ConnectionString))
            {
                throw new InvalidOperationException("The connection string must be set.");
            }
            if (string.IsNullOrEmpty(CatalogDbName))
            {
                throw new InvalidOperationException("The catalog DB name must be defined.");
            }
            if (string.IsNullOrEmpty(ApiBaseUrl))
            {
                throw new InvalidOperationException("The API base URL must be set.");
            }

            _hardwareExporter = new();
            _hardwareExporter.OnLogInfoChanged += (message) => { Log.Info(message); };
            _hardwareExporter.SqlTimeout = sqlTimeout;
            _hardwareExporter.OnProgressChanged += (message, value) =>
            {
                Log.Info(message);

                // Progress only ever rises and never goes below 5. Example: at 12, a reported
                // value of 8 leaves 12. At 0, a reported value of 3 becomes 5, and a reported
                // value of 40 becomes 40.
                Progress = Progress > value ? Progress : value < 5 ? 5 : value;
            };

            hardwareRecords = new();
            unspscRecords = new();
            hardwareUnspscRecords = new();
            manufacturerRecords = new();
            hardwarePropertyRecords = new();
            propertyRecords = new();
            unusedHardwareMappingRecords = new();

            processedHardwareSummaries = new();

            processedModels = new ();
            processedHardwareProducts = new();
            processedManufacturer = new();
            processedHardwareProperties = new();
            processedUnspscClasses = new();
            processedUnspscRecords = new();
            processedUnspscRecordsPerHardware = new();

            // The client receives the catalog DB name and both timeouts. All identification and
            // ignore-reason requests go through this one instance.
            apiClient = new(_configuration, CatalogDbName, this.sqlTimeout, ApiTimeout, ApiBaseUrl);
        }

        /// <summary>
        /// Returns the paths of the CSV files written, in the order of AllCsvPaths. Batches are
        /// processed one after another. Per-match state is shared across batches, so a catalog
        /// entity matched in batch 1 is only referenced, not rewritten, in batch 5.
        /// </summary>
        public async Task<IList<string>> Execute()
        {
            _cancellationToken.ThrowIfCancellationRequested();

            try
            {
                // WithCancellation passes the token to the exporter's enumerator, so cancellation
                // can also surface while the next batch is being fetched.
                await foreach (var hardwares in GetHardwareBatches().WithCancellation(_cancellationToken))
                {
                    // A cancellation seen here is thrown as a plain Exception. The outer catch
                    // handles it like any other failure and removes the written files.
                    if (_cancellationToken.IsCancellationRequested)
                    {
                        throw new Exception("The operation was cancelled.");
                    }

                    // The progress reported here is the value the exporter has raised so far, so
                    // it lags one batch behind the matching work.
                    await _reporter.ReportProgressAsync(Progress).ConfigureAwait(false);

                    // ConcurrentBag is needed because Parallel.ForEach adds from several threads.
                    // The resulting list order is not the input order, so matches are tied back to
                    // rows only through RefKey.
                    var fingerprints = new ConcurrentBag<HardwareFingerprint>();
                    Parallel.ForEach(hardwares, (hardware) =>
                    {
                        // RefKey carries the local hardware row ID as a string. It comes back on
                        // each matched fingerprint and is parsed back into a Guid for the summary
                        // row.
                        fingerprints.Add(new HardwareFingerprint
                        {
                            Manufacturer = hardware.Manufacturer,
                            Model = hardware.Model,
                            RefKey = hardware.Id.ToString(),
                            TypeHint = hardware.TypeHint,
                        });
                    });

                    try
                    {
                        // Example: with TestRun set, the request path becomes
                        // IdentifyHardware?api-version=1&testRun=true.
                        string requestPath = "IdentifyHardware";
                        requestPath += "?api-version=1";
                        if (TestRun)
                        {
                            requestPath += "&testRun=true";
                        }

                        var apiFingerprintMatch = await apiClient.MatchFingerprintsAsync<HardwareFingerprint, HardwareMatchResult>(requestPath, fingerprints.ToList()).ConfigureAwait(false);

                        // A null result skips the batch entirely: no hardware or summary rows are
                        // produced for its rows, and processing continues with the next batch.
                        if (apiFingerprintMatch == null)
                        {
                            Log.Debug($"Result of duplicates search is null. Search input was {fingerprints.Count} hardwares");
                            continue;
                        }

                        Log.Debug($"Found {apiFingerprintMatch.Count} duplicates out of {fingerprints.Count} hardwares");

                        // Deduplicate
                        var deduplicated = new List<HardwareMatchResult>();
                        // A match is dropped whole if any of its fingerprints' RefKeys was already
                        // taken by an earlier match in this batch. Example: match A has r1 and r2,
                        // match B has r2 and r3. B is dropped, and r3 gets no summary row from
                        // this batch.
                        var processedRefKeys = new HashSet<string>();
                        foreach (var match in apiFingerprintMatch)
                        {
                            bool duplicate = false;
                            foreach (var fp in match.Fingerprints)
                            {
                                if (processedRefKeys.Contains(fp.RefKey))
                                {
                                    Log.Debug($"Ignoring duplicated '{fp.RefKey}'.");
                                    duplicate = true;
                                    break;
                                }
                            }

                            if (!duplicate)
                            {
                                deduplicated.Add(match);
                                processedRefKeys.UnionWith(match.Fingerprints.Select(fp => fp.RefKey));
                            }
                        }

                        // Each surviving match produces at most one new hardware row plus one
                        // summary row per fingerprint. Buffers are checked for flushing after
                        // every match.
                        foreach (var match in deduplicated)
                        {
                            _cancellationToken.ThrowIfCancellationRequested();

                            // Hardware
                            var hardware = new HardwareRecord { HardwareId = Guid.NewGuid(), Status = match.Status };
                            // A fresh HardwareId is generated for every match. For a repeated
                            // model or product it is replaced by the stored ID, and the record is
                            // then not added.
                            bool isDuplicate = false;
                            // Model matches carry the richest data: manufacturer, specs, UNSPSC
                            // links, product and model fields.
                            if (match.Status == HardwareFingerprintMatchStatus.Model)
                            {
                                // Only the first occurrence of a catalog model fills in data and
                                // side tables. HardwareModelId.Value throws if the API returns a
                                // model without an ID.
                                if (!processedModels.ContainsKey(match.ModelMatch.Model.HardwareModelId.Value))
                                {
                                    // Manufacturer data is set first. It also assigns Support,
                                    // which the expiry status below then overwrites for model
                                    // matches.
                                    if (match.ModelMatch.Model.Product.Manufacturer != null)
                                    {
                                        SetManufacturerData(match.ModelMatch.Model.Product.Manufacturer, hardware);
                                    }

                                    if (match.ModelMatch.Model.Specs != null)
                                    {
                                        // Property rows are keyed to the new HardwareId. They are
                                        // therefore written only for the first occurrence of each
                                        // model.
                                        UpdateHardwarePropertyRecords(match.ModelMatch.Model.Specs, hardware.HardwareId);
                                    }

                                    // Both the commodity and the class code are linked. A null
                                    // entity is ignored inside AddUnspscMapping.
                                    AddUnspscMapping(match.ModelMatch.Model.Product.UnspscCommodity, hardware.HardwareId);
                                    AddUnspscMapping(match.ModelMatch.Model.Product.UnspscClass, hardware.HardwareId);

                                    if (match.ModelMatch.Model.Product != null)
                                    {
                                        hardware.ProductId = match.ModelMatch.Model.Product.HardwareProductId;
                                    }

                                    hardware.ModelId = match.ModelMatch.Model.HardwareModelId;
                                    hardware.Name = match.ModelMatch.Model.Product.Name;
                                    hardware.Model = match.ModelMatch.Model.Name;
                                    hardware.Form = match.ModelMatch.Model.Form;
                                    // Falls back from the model's home page to the product's, then
                                    // to the manufacturer's. It stays null only if all three are
                                    // null.
                                    hardware.HomePage = match.ModelMatch.Model.HomePage ?? match.ModelMatch.Model.Product.HomePage ?? match.ModelMatch.Model.Product.Manufacturer?.Homepage;
                                    hardware.Family = match.ModelMatch.Model.Product.Family;
                                    hardware.ReleaseDate = match.ModelMatch.Model.ReleaseDate;
                                    hardware.EndOfLifeDate = match.ModelMatch.Model.EndOfLifeDate;
                                    // The support value comes from the model's end-of-life date
                                    // here, replacing the one set by SetManufacturerData.
                                    hardware.Support = DateExtensions.ToExpiryStatus(match.ModelMatch.Model.EndOfLifeDate);
                                    hardware.Confidence = match.ModelMatch.Confidence;
                                    hardware.ModelLastModificationDate = match.ModelMatch.Model.LastModificationDate;
                                    hardware.ProductLastModificationDate = match.ModelMatch.Model.Product.LastModificationDate;

                                    // Registering after the fields are set means a later match for
                                    // the same model only gets its summaries pointed at this
                                    // HardwareId.
                                    processedModels.Add(hardware.ModelId.Value, hardware.HardwareId);
                                }
                                else
                                {
                                    // No new hardware row is added for a repeat. Its fingerprints
                                    // still get summary rows, pointing at the existing HardwareId.
                                    isDuplicate = true;
                                    hardware.HardwareId = processedModels[match.ModelMatch.Model.HardwareModelId.Value];
                                }
                            }
                            else if (match.Status == HardwareFingerprintMatchStatus.Product)
                            {
                                // Product matches follow the same first-occurrence rule as models,
                                // keyed by catalog product ID. They carry no model fields and no
                                // specs, so no property rows are written for them.
                                if (!processedHardwareProducts.TryGetValue(match.ProductMatch.Product.HardwareProductId.Value, out var productId))
                                {
                                    if (match.ProductMatch.Product.Manufacturer != null)
                                    {
                                        SetManufacturerData(match.ProductMatch.Product.Manufacturer, hardware);
                                    }

                                    AddUnspscMapping(match.ProductMatch.Product.UnspscCommodity, hardware.HardwareId);
                                    AddUnspscMapping(match.ProductMatch.Product.UnspscClass, hardware.HardwareId);

                                    hardware.ProductId = match.ProductMatch.Product.HardwareProductId;
                                    hardware.Name = match.ProductMatch.Product.Name;
                                    // Only two fallbacks exist here: the product home page, then
                                    // the manufacturer home page.
                                    hardware.HomePage = match.ProductMatch.Product.HomePage ?? match.ProductMatch.Product.Manufacturer?.Homepage;
                                    hardware.Family = match.ProductMatch.Product.Family;
                                    hardware.Confidence = match.ProductMatch.Confidence;
                                    // Support is left as set by SetManufacturerData, or unset when
                                    // the product has no manufacturer.
                                    hardware.ProductLastModificationDate = match.ProductMatch.Product.LastModificationDate;

                                    processedHardwareProducts.Add(hardware.ProductId.Value, hardware.HardwareId);
                                }
                                else
                                {
                                    isDuplicate = true;
                                    hardware.HardwareId = processedHardwareProducts[match.ProductMatch.Product.HardwareProductId.Value];
                                }
                            }
                            else if (match.Status == HardwareFingerprintMatchStatus.Normalize)
                            {
                                // Normalize matches carry only a name or model and are never
                                // deduplicated. Each such match yields its own hardware row with a
                                // new ID. The product name is preferred over the model path when
                                // both matches exist.
                                if (match.ProductMatch != null)
                                {
                                    hardware.Name = match.ProductMatch.Product?.Name;
                                }
                                else if (match.ModelMatch != null)
                                {
                                    hardware.Model = match.ModelMatch?.Model?.Name;

                                    if (match.ModelMatch.Model?.Product?.Name != null)
                                    {
                                        hardware.Name = match.ModelMatch.Model.Product.Name;
                                    }
                                }
                            }

                            // Matches with any other status still reach this point, and their row
                            // has only HardwareId and Status set.
                            if (!isDuplicate)
                            {
                                hardwareRecords.Add(hardware);
                            }

                            // Every fingerprint of the match gets a summary row, repeats included,
                            // linking the original local row ID to the chosen HardwareId and
                            // carrying the match's IgnoreReason.
                            foreach (var fingerprint in match.Fingerprints)
                            {
                                var hardwareSummary = new HardwareSummary
                                {
                                    HardwareId = hardware.HardwareId,
                                    FingerPrintId = fingerprint.HardwareFingerprintId,
                                    HardwareSummaryId = Guid.Parse(fingerprint.RefKey),
                                    IgnoreReason = match.IgnoreReason
                                };

                                // HardwareSummaryId is parsed from RefKey. A RefKey that is not a
                                // Guid string makes Guid.Parse throw, which fails the run through
                                // the outer catch.
                                processedHardwareSummaries.Add(hardwareSummary.HardwareSummaryId);
                                unusedHardwareMappingRecords.Add(hardwareSummary);
                            }

                            _cancellationToken.ThrowIfCancellationRequested();
                            // Each buffer is flushed only when it holds more than MaxParallelism
                            // rows. Example: with 10000, a list with 10000 rows waits and one with
                            // 10001 is written and cleared.
                            await CheckForUnspscCsvFlush(MaxParallelism).ConfigureAwait(false);
                            await CheckForHardwareUnspscCsvFlush(MaxParallelism).ConfigureAwait(false);
                            await CheckForHardwareCsvFlush(MaxParallelism).ConfigureAwait(false);
                            await CheckForManufacturerCsvFlush(MaxParallelism).ConfigureAwait(false);
                            await CheckForHardwarePropertyMappingCsvFlush(MaxParallelism).ConfigureAwait(false);
                            await CheckForHardwarePropertyCsvFlush(MaxParallelism).ConfigureAwait(false);
                            await CheckForUnusedHardwareMappingCsvFlush(MaxParallelism).ConfigureAwait(false);
                        }
                    }
                    catch (WebException ex)
                    {
                        // The response body is parsed only to extract its "message" field. An
                        // absent response, an empty body or invalid JSON all fall back to an empty
                        // object, so the lookup below returns null.
                        JObject responseBody;
                        if (ex.Response != null)
                        {
                            using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                            {
                                var content = await reader.ReadToEndAsync();
                                if (!string.IsNullOrEmpty(content))
                                {
                                    try
                                    {
                                        responseBody = JObject.Parse(content);
                                    }
                                    catch (Exception)
                                    {
                                        responseBody = JObject.Parse("{}");
                                    }
                                }
                                else
                                {
                                    responseBody = JObject.Parse("{}");
                                }
                            }
                        }
                        else
                        {
                            responseBody = JObject.Parse("{}");
                        }

                        Log.Debug("Message: " + ex.Message);
                        Log.Debug("Inner exception: " + ex.InnerException?.ToString());
                        Log.Debug("Stack trace: " + ex.StackTrace);
                        Log.Debug("The hardware identification request failed.");

                        // Only WebException reaches this handler. Other exceptions raised while
                        // processing matches propagate to the outer catch.
                        if (ShouldRaiseException)
                        {
                            Log.Warn($"Skipping the batch of {FingerprintsBatchSize} fingerprints.");
                        }
                        else
                        {
                            throw new Exception(ex.Message + " " + JsonHelper.GetString(responseBody, "message", null));
                        }
                    }
                }

                // The final flushes pass no threshold (0), so every non-empty buffer is written.
                // Ignore reasons are fetched once here rather than per batch.
                _cancellationToken.ThrowIfCancellationRequested();
                await WriteIgnoreReasonsCsv().ConfigureAwait(false);
                await CheckForHardwareCsvFlush().ConfigureAwait(false);
                await CheckForManufacturerCsvFlush().ConfigureAwait(false);
                await CheckForHardwarePropertyMappingCsvFlush().ConfigureAwait(false);
                await CheckForHardwarePropertyCsvFlush().ConfigureAwait(false);
                await CheckForUnspscCsvFlush().ConfigureAwait(false);
                await CheckForHardwareUnspscCsvFlush().ConfigureAwait(false);
                await CheckForUnusedHardwareMappingCsvFlush().ConfigureAwait(false);

                // Only tables that were actually written contribute a path, in AllCsvPaths order.
                foreach (var path in AllCsvPaths)
                {
                    if (path != null)
                    {
                        CsvPaths.Add(path);
                    }
                }

                // The hardware count adds model and product matches only. Normalize and other
                // statuses are not in either dictionary.
                Log.Debug($"Hardware count: {processedHardwareProducts.Count + processedModels.Count}");
                Log.Debug($"Manufacturer count: {processedManufacturer.Count}");
                Log.Debug($"Unspsc class count: {processedUnspscClasses.Count}");
                Log.Debug($"Hardware property count: {processedHardwareProperties.Count}");
                Log.Debug($"Unspsc count: {processedUnspscRecords.Count}");
                Log.Debug($"Unspsc mapping count: {processedUnspscRecordsPerHardware.Values.Sum(x => x.Count)}");
                Log.Debug($"Sgl summary count: {processedHardwareSummaries.Count}");

                return CsvPaths;
            }
            catch
            {
                // Cleanup deletes the whole directory containing each written file, recursively.
                // Paths may repeat between CsvPaths and AllCsvPaths, and the Exists check makes
                // repeated entries harmless.
                try
                {
                    List<string> filesToDelete = new();
                    filesToDelete.AddRange(CsvPaths);
                    foreach (var path in AllCsvPaths)
                    {
                        if (path != null)
                        {
                            filesToDelete.Add(path);
                        }
                    }

                    foreach (var path in filesToDelete)
                    {
                        try
                        {
                            var directoryName = Path.GetDirectoryName(path);
                            if (Directory.Exists(directoryName))
                            {
                                Directory.Delete(directoryName, true);
                            }
                        }
                        catch { }
                    }
                }
                catch { }

                // The original exception is rethrown unchanged after cleanup.
                throw;
            }
        }

        /// <summary>
        /// The exporter produces the rows lazily as an async stream, one batch of
        /// FingerprintsBatchSize rows at a time.
        /// </summary>
        private IAsyncEnumerable<IEnumerable<Exporters.Model.Hardware>> GetHardwareBatches()
        {
            return _hardwareExporter.PrepareDataForExportAsync(ConnectionString, DriverType, FingerprintsBatchSize, BatchSize, _cancellationToken);
        }

        /// <summary>
        /// The reasons are fetched from the catalog's IgnoreReasons endpoint and written as the
        /// UnusedHardware table in a single write, so the first-write flag is always false here.
        /// </summary>
        private async Task WriteIgnoreReasonsCsv()
        {
            try
            {
                var ignoreReasons = await apiClient.FetchItemsAsync("IgnoreReasons").ConfigureAwait(false);
                // An empty or null result writes nothing, leaving unusedHardwareCsvPath null so it
                // is left out of the returned paths.
                if (ignoreReasons != null && ignoreReasons.Any())
                {
                    Log.Debug($"Fetched {ignoreReasons?.Count ?? 0} ignore reasons from the catalog.");

                    var csvFile = await ignoreReasons.WriteRecordsAsync("UnusedHardware", false, unusedHardwareCsvPath, _cancellationToken, _configuration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                    unusedHardwareCsvPath = csvFile.FullName;
                }
            }
            catch (WebException ex)
            {
                // A WebException is logged and swallowed, so a failure to fetch ignore reasons
                // never fails the run. Other exception types do propagate.
                var res = ex.Response as HttpWebResponse;
                if (res != null && res.StatusCode == HttpStatusCode.BadRequest)
                {
                    Log.Warn("Duplicates search responded with status code 400");
                }
                else
                {
                    Log.Error("Failed to search for duplicates.");
                    Log.Error(ex.Message);
                }
            }
        }

        /// <summary>
        /// Shared pattern for all seven flush methods: write the buffer when its count exceeds
        /// countToWrite, keep the returned file path, set the first-write flag and clear the
        /// buffer. With the default 0, any non-empty buffer is written.
        /// </summary>
        private async Task CheckForHardwareCsvFlush(int countToWrite = 0)
        {
            if (hardwareRecords.Count > countToWrite)
            {
                // The table name passed here selects the branch of ConfigureColumn that shapes
                // this table's columns.
                var csvFile = await hardwareRecords.WriteRecordsAsync("Hardware", _firstHardwareWrite, hardwareCsvPath, _cancellationToken, _configuration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                hardwareCsvPath = csvFile.FullName;
                _firstHardwareWrite = true;

                hardwareRecords.Clear();
            }
        }

        private async Task CheckForUnusedHardwareMappingCsvFlush(int countToWrite = 0)
        {
            if (unusedHardwareMappingRecords.Count > countToWrite)
            {
                var csvFile = await unusedHardwareMappingRecords.WriteRecordsAsync("UnusedHardwareMapping", _firstUnusedMappingsWrite, unusedHardwareMappingCsvPath, _cancellationToken, _configuration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                unusedHardwareMappingCsvPath = csvFile.FullName;
                _firstUnusedMappingsWrite = true;

                unusedHardwareMappingRecords.Clear();
            }
        }

        private async Task CheckForManufacturerCsvFlush(int countToWrite = 0)
        {
            if (manufacturerRecords.Count > countToWrite)
            {
                var csvFile = await manufacturerRecords.WriteRecordsAsync("Manufacturer", _firstManufacturerWrite, manufacturerCsvPath, _cancellationToken, _configuration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                manufacturerCsvPath = csvFile.FullName;
                _firstManufacturerWrite = true;

                manufacturerRecords.Clear();
            }
        }

        private async Task CheckForHardwarePropertyMappingCsvFlush(int countToWrite = 0)
        {
            if (hardwarePropertyRecords.Count > countToWrite)
            {
                var csvFile = await hardwarePropertyRecords.WriteRecordsAsync("HardwareHardwareProperty", _firstHardwarePropertyMappingWrite, hardwarePropertyMappingCsvPath, _cancellationToken, _configuration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                hardwarePropertyMappingCsvPath = csvFile.FullName;
                _firstHardwarePropertyMappingWrite = true;

                hardwarePropertyRecords.Clear();
            }
        }

        private async Task CheckForHardwarePropertyCsvFlush(int countToWrite = 0)
        {
            if (propertyRecords.Count > countToWrite)
            {
                var csvFile = await propertyRecords.WriteRecordsAsync("HardwareProperty", _firstHardwarePropertyWrite, hardwarePropertyCsvPath, _cancellationToken, _configuration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                hardwarePropertyCsvPath = csvFile.FullName;
                _firstHardwarePropertyWrite = true;

                propertyRecords.Clear();
            }
        }

        private async Task CheckForUnspscCsvFlush(int countToWrite = 0)
        {
            if (unspscRecords.Count > countToWrite)
            {
                var csvFile = await unspscRecords.WriteRecordsAsync<UnspscEntry>("Unspsc", _firstUnspscWrite, unspscCsvPath, _cancellationToken, _configuration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                unspscCsvPath = csvFile.FullName;
                _firstUnspscWrite = true;

                unspscRecords.Clear();
            }
        }

        private async Task CheckForHardwareUnspscCsvFlush(int countToWrite = 0)
        {
            if (hardwareUnspscRecords.Count > countToWrite)
            {
                var csvFile = await hardwareUnspscRecords.WriteRecordsAsync("HardwareUnspsc", _firstHardwareUnspscWrite, hardwareUnspscCsvPath, _cancellationToken, _configuration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                hardwareUnspscCsvPath = csvFile.FullName;
                _firstHardwareUnspscWrite = true;

                hardwareUnspscRecords.Clear();
            }
        }

        /// <summary>
        /// Called for each column while a table is written, keyed by the table name given to
        /// WriteRecordsAsync. It sets keys, nullability and indexing, then overrides the column
        /// type from ColumnTypeMaps when that map lists the column.
        /// </summary>
        private static void ConfigureColumn(EtlDataTable table, EtlDataColumn column)
        {
            IDictionary<string, EtlColumnDataType> columnTypes = null;

            switch (table.TableName)
            {
                case "Hardware":
                    columnTypes = ColumnTypeMaps.Hardware;
                    switch (column.ColumnName)
                    {
                        // HardwareId is the only key of the Hardware table, since each hardware
                        // row is added once.
                        case nameof(HardwareRecord.HardwareId):
                            column.IsPrimaryKey = true;
                            column.IsUnique = true;
                            column.IsNullable = false;
                            break;
                        // The foreign IDs stay nullable because product and Normalize matches
                        // leave some or all of them unset.
                        case nameof(HardwareRecord.ManufacturerId):
                        case nameof(HardwareRecord.ProductId):
                        case nameof(HardwareRecord.ModelId):
                            column.IsNullable = true;
                            column.IsIndexed = true;
                            break;
                        // These columns join the table's index column list only when the table is
                        // an EtlDataTableWithIndex; otherwise the cast yields null and nothing
                        // happens.
                        case nameof(HardwareRecord.Confidence):
                        case nameof(HardwareRecord.Support):
                        case nameof(HardwareRecord.Name):
                        case nameof(HardwareRecord.Form):
                        case nameof(HardwareRecord.Model):
                        case nameof(HardwareRecord.HomePage):
                        case nameof(HardwareRecord.Family):
                        case nameof(HardwareRecord.ReleaseDate):
                        case nameof(HardwareRecord.EndOfLifeDate):
                            (table as EtlDataTableWithIndex)?.IndexColumns.Add(column);
                            break;
                    }
                    break;

                case "Unspsc":
                    columnTypes = ColumnTypeMaps.Unspsc;
                    if (column.ColumnName == nameof(UnspscEntry.UnspscKey))
                    {
                        column.IsPrimaryKey = true;
                        column.IsUnique = true;
                        column.IsNullable = false;
                    }
                    break;

                case "HardwareUnspsc":
                    columnTypes = ColumnTypeMaps.HardwareUnspsc;
                    // Both columns form a composite key. IsUnique is false because each column
                    // alone repeats across rows, and AddUnspscMapping keeps each pair to one row.
                    if (column.ColumnName == nameof(HardwareUnspscLink.UnspscKey) || column.ColumnName == nameof(HardwareUnspscLink.HardwareId))
                    {
                        column.IsPrimaryKey = true;
                        column.IsUnique = false;
                        column.IsNullable = false;
                    }
                    break;

                case "UnusedHardwareMapping":
                    columnTypes = ColumnTypeMaps.UnusedHardwareMapping;
                    switch (column.ColumnName)
                    {
                        // A composite key of summary and hardware ID. Summary IDs come from the
                        // local rows, and one hardware ID is shared by all fingerprints of a
                        // repeated match.
                        case nameof(HardwareSummary.HardwareSummaryId):
                        case nameof(HardwareSummary.HardwareId):
                            column.IsPrimaryKey = true;
                            column.IsUnique = false;
                            column.IsNullable = false;
                            break;
                        case nameof(HardwareSummary.FingerPrintId):
                            column.IsNullable = true;
                            column.IsIndexed = true;
                            break;
                        case nameof(HardwareSummary.IgnoreReason):
                            column.IsNullable = true;
                            (table as EtlDataTableWithIndex)?.IndexColumns.Add(column);
                            break;
                    }
                    break;

                case "Manufacturer":
                    columnTypes = ColumnTypeMaps.Manufacturer;
                    switch (column.ColumnName)
                    {
                        case nameof(Manufacturer.ManufacturerId):
                            column.IsPrimaryKey = true;
                            column.IsUnique = true;
                            column.IsNullable = false;
                            break;
                        case nameof(Manufacturer.Name):
                            column.IsNullable = false;
                            column.IsIndexed = true;
                            (table as EtlDataTableWithIndex)?.IndexColumns.Add(column);
                            break;
                        case nameof(Manufacturer.HomePage):
                            column.IsNullable = true;
                            break;
                        // CatalogManufacturerId is unique because processedManufacturer creates at
                        // most one local row per catalog manufacturer.
                        case nameof(Manufacturer.CatalogManufacturerId):
                            column.IsNullable = false;
                            column.IsUnique = true;
                            break;
                    }
                    break;

                case "HardwareHardwareProperty":
                    columnTypes = ColumnTypeMaps.HardwareHardwareProperty;
                    // A composite key of hardware and property. A JObject cannot hold the same
                    // property name twice, so each pair appears once per hardware.
                    if (column.ColumnName == nameof(HardwarePropertyValue.HardwareId) || column.ColumnName == nameof(HardwarePropertyValue.PropertyId))
                    {
                        column.IsPrimaryKey = true;
                        column.IsUnique = false;
                        column.IsNullable = false;
                    }
                    break;

                case "HardwareProperty":
                    columnTypes = ColumnTypeMaps.HardwareProperty;
                    if (column.ColumnName == nameof(HardwareProperty.PropertyId))
                    {
                        column.IsPrimaryKey = true;
                        column.IsUnique = true;
                        column.IsNullable = false;
                    }
                    break;

                case "UnusedHardware":
                    columnTypes = ColumnTypeMaps.IgnoreReason;
                    switch (column.ColumnName)
                    {
                        case nameof(IgnoreReason.Id):
                            column.IsPrimaryKey = true;
                            column.IsUnique = true;
                            column.IsNullable = false;
                            break;
                        case nameof(IgnoreReason.Title):
                            column.IsNullable = false;
                            break;
                    }
                    break;
            }

            // Columns absent from the table's type map, and every column of a table name not
            // handled above, keep whatever type the writer gave them.
            if (columnTypes != null && columnTypes.TryGetValue(column.ColumnName, out var dataType))
            {
                column.DataType = dataType;
            }
        }

        /// <summary>
        /// Fill manufacturer records and take ID from processed manufacturers if exists
        /// </summary>
        private void SetManufacturerData(ManufacturerMatch manufacturerMatch, HardwareRecord hardware)
        {
            // Support is copied before the manufacturer lookup, so every hardware record with a
            // manufacturer gets it, whether the manufacturer is new or repeated.
            hardware.Support = manufacturerMatch.Support;
            // ManufacturerId.Value throws if the catalog returns a manufacturer without an ID. A
            // new manufacturer gets a fresh local ID and one buffered row.
            if (!processedManufacturer.ContainsKey(manufacturerMatch.ManufacturerId.Value))
            {
                var manufacturerRecord = new Manufacturer
                {
                    ManufacturerId = Guid.NewGuid(),
                    Name = manufacturerMatch.Name,
                    CatalogManufacturerId = manufacturerMatch.ManufacturerId.Value,
                    HomePage = manufacturerMatch.Homepage,
                    LastModificationDate = manufacturerMatch.LastModificationDate
                };

                manufacturerRecords.Add(manufacturerRecord);
                processedManufacturer.Add(manufacturerRecord.CatalogManufacturerId, manufacturerRecord.ManufacturerId);
                hardware.ManufacturerId = manufacturerRecord.ManufacturerId;

                return;
            }

            // This path handles a repeated manufacturer. The key was checked above, so the lookup
            // finds the stored local ID.
            if (processedManufacturer.TryGetValue(manufacturerMatch.ManufacturerId.Value, out var id))
            {
                hardware.ManufacturerId = id;
            }
        }

        /// <summary>
        /// Turns each top-level spec of a model into a property-value row for the given hardware.
        /// Property names are registered once per run and share one PropertyId across all hardware.
        /// </summary>
        private void UpdateHardwarePropertyRecords(JObject specs, Guid hardwareId)
        {
            foreach (var prop in specs)
            {
                // Nested objects are skipped, while scalars and arrays are kept. Example: for
                // {"ram":"8 GB","ports":{"usb":2}} only ram produces a row, and "ports" is
                // ignored.
                if (prop.Value.Type != JTokenType.Object)
                {
                    Guid propId;
                    // A name seen before reuses its PropertyId. A new name gets a fresh ID and a
                    // HardwareProperty row buffered for the property table.
                    if (processedHardwareProperties.TryGetValue(prop.Key, out var id))
                    {
                        propId = id;
                    }
                    else
                    {
                        propId = Guid.NewGuid();
                        var hardwareProperty = new HardwareProperty
                        {
                            PropertyId = propId,
                            PropertyName = prop.Key
                        };

                        propertyRecords.Add(hardwareProperty);
                        processedHardwareProperties.Add(hardwareProperty.PropertyName, hardwareProperty.PropertyId);
                    }

                    var propMapping = new HardwarePropertyValue
                    {
                        HardwareId = hardwareId,
                        PropertyId = propId,
                        PropertyValue = prop.Value.ToString()
                    };

                    // The value is stored as the token's ToString text, so arrays are written as
                    // JSON text rather than split into rows.
                    hardwarePropertyRecords.Add(propMapping);
                }
            }
        }

        /// <summary>
        /// Buffers at most one UNSPSC entry row per key for the run and at most one link row per
        /// (key, hardware) pair. A null entity does nothing.
        /// </summary>
        private void AddUnspscMapping(UnspscEntity unspsc, Guid hardwareId)
        {
            if (unspsc != null)
            {
                var unspscRecord = new UnspscEntry
                {
                    Title = unspsc.Title,
                    Definition = unspsc.Definition,
                    Type = unspsc.Type,
                    UnspscKey = unspsc.Key
                };

                // Example: key K1 seen first for H1 buffers both the entry and the link. K1 for H2
                // later adds only a link. K1 for H1 again adds nothing.
                if (!processedUnspscRecords.Contains(unspscRecord.UnspscKey))
                {
                    processedUnspscRecords.Add(unspscRecord.UnspscKey);
                    unspscRecords.Add(unspscRecord);
                }

                var hardwareUnspscMapping = new HardwareUnspscLink
                {
                    HardwareId = hardwareId,
                    UnspscKey = unspscRecord.UnspscKey
                };

                // The first sighting of a key starts its hardware set with this hardware ID. A
                // later sighting goes through the membership check below.
                if (!processedUnspscRecordsPerHardware.ContainsKey(hardwareUnspscMapping.UnspscKey))
                {
                    processedUnspscRecordsPerHardware.Add(hardwareUnspscMapping.UnspscKey, new() { hardwareUnspscMapping.HardwareId });
                }
                else
                {
                    // unspsc.Key equals UnspscKey here, so the lookup always finds the set.
                    // Returning early means the same link is not buffered twice, for example when
                    // commodity and class share a key.
                    if (processedUnspscRecordsPerHardware.TryGetValue(unspsc.Key, out var mapping))
                    {
                        if (mapping.Contains(hardwareId))
                        {
                            return;
                        }
                    }

                    processedUnspscRecordsPerHardware[hardwareUnspscMapping.UnspscKey].Add(hardwareUnspscMapping.HardwareId);
                }
                // Reached only for a new (key, hardware) pair, after the pair has been recorded in
                // the per-key set.
                hardwareUnspscRecords.Add(hardwareUnspscMapping);
            }
        }
    }
}
