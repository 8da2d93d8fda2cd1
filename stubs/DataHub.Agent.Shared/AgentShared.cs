// Stand-in for the DataHub Agent's shared library (Calsafen.GalbeFen.DataHub.Agent.Shared): the collector
// contracts the agent loads a plug-in by, its configuration and task payloads, and the web request helpers.
using System.Net;
using System.Reflection;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors.Status;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Interfaces;
using Calsafen.GalbeFen.DataHub.Shared.Helpers;
using Newtonsoft.Json.Linq;

namespace Calsafen.GalbeFen.DataHub.Agent.Shared
{
    public static class HttpMethod
    {
        public const string Post = "POST";
    }

    /// <summary>Proxy that the agent routes web requests through.</summary>
    public class ProxyConfiguration
    {
        public string Address { get; set; }
    }

    public static class WebRequestExtensions
    {
        /// <summary>Returns a handler carrying the configured proxy, or null when no proxy is set.</summary>
        public static HttpClientHandler InjectProxyConfiguration(this ProxyConfiguration proxyConfiguration)
        {
            if (string.IsNullOrEmpty(proxyConfiguration?.Address))
                return null;
            return new HttpClientHandler { Proxy = new WebProxy(proxyConfiguration.Address), UseProxy = true };
        }

        public static void DisableServerCertificateValidationCheck(this HttpWebRequest request)
        {
            request.ServerCertificateValidationCallback = (_, _, _, _) => true;
        }
    }
}

namespace Calsafen.GalbeFen.DataHub.Agent.Shared.Interfaces
{
    public interface IConfiguration
    {
        string TemporaryFilesDirectory { get; }
        ProxyConfiguration ProxyConfiguration { get; }
        bool ServerCertificateValidationCheck { get; }
    }

    /// <summary>The agent's configuration as the host hands it to a collector.</summary>
    public class Configuration : IConfiguration
    {
        public string TemporaryFilesDirectory { get; set; }
        public ProxyConfiguration ProxyConfiguration { get; set; }
        public bool ServerCertificateValidationCheck { get; set; } = true;
    }
}

namespace Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors.Status
{
    public interface ITaskStatusReporter
    {
        Task ReportProgressAsync(float progress);
    }
}

namespace Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors.Extractor.Interfaces
{
    public interface IExtractor
    {
        Task<IList<string>> Execute();
    }
}

namespace Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors.Extractor.Enums
{
    public enum DriverType
    {
        MariaDb = 0,
        MySql = MariaDb,
        SqlServer = 1,
        MsSql = SqlServer
    }
}

namespace Calsafen.GalbeFen.DataHub.Agent.Shared.Extensions
{
    public static class JObjectExtensions
    {
        public static string GetString(this JObject json, string key) => JsonHelper.GetString(json, key, null);

        public static int GetInt(this JObject json, string key, int defaultValue) => JsonHelper.GetInt(json, key, defaultValue);
    }
}

namespace Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors
{
    /// <summary>A task that the agent hands to a collector: the job's and the task's settings.</summary>
    public class TaskToExecute
    {
        public int SqlCommandTimeout { get; set; }
        public JObject JobParameters { get; set; }
        public JObject TaskParameters { get; set; }
    }

    public class TaskToExecutePayLoad
    {
        public JObject JobParameters { get; private set; }
        public JObject TaskParameters { get; private set; }

        public static TaskToExecutePayLoad FromTask(TaskToExecute task) => new TaskToExecutePayLoad
        {
            JobParameters = task.JobParameters ?? new JObject(),
            TaskParameters = task.TaskParameters ?? new JObject()
        };
    }

    public abstract class BaseCollector
    {
    }

    public interface ICollector
    {
        string GetId();
        string GetName();
        bool IsEnabled();
    }

    public interface IMultipleTableCollector
    {
        Task<ICollection<string>> ExtractAsync(IConfiguration configuration, TaskToExecute task, CancellationToken cancellationToken = default, ITaskStatusReporter reporter = null);
    }

    public interface IConfigurableJobCollector
    {
        JObject GetJobConfigurationSchema();
    }

    public interface IConfigurableTaskCollector
    {
        JObject GetTaskConfigurationSchema();
    }

    public interface IVersionedCollector
    {
        string GetVersion();
    }

    public interface ILogoCollector
    {
        byte[] GetLogo();
    }

    public static class LogoCollectorHelper
    {
        /// <summary>Reads the logo embedded in the collector's assembly.</summary>
        public static async Task<byte[]> GetLogo(object collector)
        {
            var assembly = collector.GetType().Assembly;
            var name = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("Logo.png", StringComparison.OrdinalIgnoreCase));
            if (name == null)
                return null;
            await using var stream = assembly.GetManifestResourceStream(name);
            using var buffer = new MemoryStream();
            await stream.CopyToAsync(buffer).ConfigureAwait(false);
            return buffer.ToArray();
        }
    }
}
