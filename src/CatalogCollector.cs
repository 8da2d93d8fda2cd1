/*
 * Runs one catalog extraction task by reading its task type from the task parameters and handing
 * the work to the matching extractor, whose returned strings become the result. The order is
 * fixed: parse the payload, report 5% progress, read the type, run one extractor, report 100% and
 * return. A stopwatch spans the whole run, and its elapsed time is logged in the finally block
 * whether the task succeeds or throws. The remaining members return the collector's identity,
 * version, logo and configuration schemas.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CatalogExport;
using DeviceHardwareCsvExport;
using log4net;
using log4net.Repository.Hierarchy;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors.Status;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Interfaces;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Extractors;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models;
using Calsafen.GalbeFen.DataHub.Shared.Enums;
using Calsafen.GalbeFen.DataHub.Shared.Helpers;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG
{
    public class CatalogCollector : BaseCollector, IMultipleTableCollector, ICollector, IConfigurableJobCollector, IVersionedCollector, IConfigurableTaskCollector, ILogoCollector
    {
        /// <summary>
        /// One static logger shared by every instance of the collector.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(CatalogCollector));

        public string GetId()
        {
            // A fixed identifier, returned unchanged on every call.
            return "227CBE52-9179-433C-949C-C308F1C3D3C8";
        }

        public string GetName()
        {
            return "Radar Catalog";
        }

        public bool IsEnabled() => true;

        public byte[] GetLogo()
        {
            // Waits synchronously on the helper's task, so a failure there surfaces wrapped in an
            // AggregateException.
            return LogoCollectorHelper.GetLogo(this).Result;
        }

        public JObject GetTaskConfigurationSchema()
        {
            // The task schema uses only Catalog-category properties, while the job schema below
            // combines the Connection and Job categories.
            return JsonHelper.GetConfigurationSchemaByCategory<CatalogCollector>(new[] { EAsperaPropertyCategory.Catalog }, "TaskSchema");
        }

        public string GetVersion()
        {
            // The version reported is that of the assembly containing this collector.
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public JObject GetJobConfigurationSchema()
        {
            return JsonHelper.GetConfigurationSchemaByCategory<CatalogCollector>(new[] { EAsperaPropertyCategory.Connection, EAsperaPropertyCategory.Job }, "JobSchema");
        }

        public async Task<ICollection<string>> ExtractAsync(IConfiguration configuration, TaskToExecute task,
            CancellationToken cancellationToken = default(CancellationToken), ITaskStatusReporter reporter = null)
        {

            // Started before the payload is parsed, so the logged time also covers runs that fail
            // early.
            var watch = new Stopwatch();
            watch.Start();

            try
            {
                var parameters = TaskToExecutePayLoad.FromTask(task);

                // The reporter is optional, and a null reporter skips every progress call.
                if (reporter is not null)
                    await reporter.ReportProgressAsync(5).ConfigureAwait(false);

                var result = new List<string>();

                TaskType type = default;
                // A payload with no task type throws here, before any extractor is built or any
                // further progress is reported.
                if (!JsonHelper.TryGet(parameters.TaskParameters, ExtractionModelProperties.TaskType, ref type))
                    throw new Exception("Missing parameter task type!");

                Log.Info($"SqlTimeout set to {task.SqlCommandTimeout}");

                // A type that matches no case runs nothing, so the method returns an empty list
                // and still reports 100%.
                switch (type)
                {
                    case TaskType.Software:
                        Log.Debug($"Getting data for profile {GetName()} taskType: {nameof(TaskType.Software)}");

                        var softwareExporter = new CatalogExporter(configuration, parameters, task.SqlCommandTimeout, reporter, cancellationToken, false);

                        result.AddRange(await softwareExporter.ExecuteAsync().ConfigureAwait(false));
                        break;
                    case TaskType.Hardware:
                        Log.Debug($"Getting data for profile {GetName()} taskType: {nameof(TaskType.Hardware)}");

                        var hardwareExtractor = new HardwareExtractor(configuration, parameters, task.SqlCommandTimeout, reporter, cancellationToken);

                        result.AddRange(await hardwareExtractor.Execute().ConfigureAwait(false));
                        break;
                    case TaskType.Merge:
                        Log.Debug($"Getting data for profile {GetName()} taskType: {nameof(TaskType.Merge)}");

                        // Unlike the Software and Hardware paths, both merge extractors are built
                        // without the SQL command timeout.
                        var deviceAndSoftwareRelationsExtractor =
                            new DeviceAndSoftwareRelationsExtractor(configuration, parameters, reporter, cancellationToken, false);

                        result.AddRange(await deviceAndSoftwareRelationsExtractor.Execute().ConfigureAwait(false));
                        break;
                    case TaskType.MergeHardware:
                        Log.Debug($"Getting data for profile {GetName()} taskType: {nameof(TaskType.MergeHardware)}");

                        var mergeHardwareExtractor =
                            new DeviceHardwareRelationsExtractor(configuration, parameters, reporter, cancellationToken);

                        result.AddRange(await mergeHardwareExtractor.Execute().ConfigureAwait(false));
                        break;
                }

                // Progress reaches 100% only on success, because an exception skips this step.
                if (reporter is not null)
                    await reporter.ReportProgressAsync(100).ConfigureAwait(false);

                return result;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                watch.Stop();
                // Minutes and Seconds are components of the elapsed time rather than totals, so a
                // run of 1 h 5 min 7 s logs as 5:7.
                Log.Debug($"{GetName()} collector finished in {watch.Elapsed.Minutes}:{watch.Elapsed.Seconds}");
            }
        }
    }
}
