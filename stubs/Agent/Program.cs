// Stand-in for the DataHub Agent: reads a task file ({"sqlTimeout", "job", "task"}), logs to the console,
// shows what the agent reads from the collector, runs the task and prints the files it returns.
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors.Status;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Interfaces;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using Newtonsoft.Json.Linq;

if (args.Length != 1)
{
    Console.Error.WriteLine("usage: Agent <task file>");
    return 2;
}

BasicConfigurator.Configure(new ConsoleAppender { Layout = new PatternLayout("%date{HH:mm:ss} %-5level %logger{1} - %message%newline") });

var file = JObject.Parse(File.ReadAllText(args[0]));
var configuration = new Configuration { TemporaryFilesDirectory = Path.Combine(Path.GetTempPath(), "catalog-ng-agent") };
Directory.CreateDirectory(configuration.TemporaryFilesDirectory);

var collector = new CatalogCollector();
Console.WriteLine($"Collector {collector.GetId()}: {collector.GetName()} {collector.GetVersion()}, enabled: {collector.IsEnabled()}, logo: {collector.GetLogo()?.Length ?? 0} bytes");
Console.WriteLine($"Job settings schema: {collector.GetJobConfigurationSchema()}");
Console.WriteLine($"Task settings schema: {collector.GetTaskConfigurationSchema()}");

var task = new TaskToExecute
{
    SqlCommandTimeout = file.Value<int?>("sqlTimeout") ?? 30,
    JobParameters = file["job"] as JObject,
    TaskParameters = file["task"] as JObject
};
try
{
    var files = await collector.ExtractAsync(configuration, task, CancellationToken.None, new ConsoleReporter());
    Console.WriteLine($"Files to upload ({files.Count}):");
    foreach (var path in files)
        Console.WriteLine(path);
    return 0;
}
catch (Exception exception)
{
    Console.WriteLine($"Task failed: {exception.Message}");
    return 1;
}

internal sealed class ConsoleReporter : ITaskStatusReporter
{
    public Task ReportProgressAsync(float progress)
    {
        Console.WriteLine($"Progress: {progress:0}%");
        return Task.CompletedTask;
    }
}
