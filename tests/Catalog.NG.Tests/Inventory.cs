using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors.Status;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Interfaces;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG;
using MySqlConnector;
using Newtonsoft.Json.Linq;

namespace Catalog.NG.Tests;

/// <summary>An inventory database of a test's own on the MariaDB server that stubs/mariadb.sh starts.</summary>
public sealed class Inventory : IDisposable
{
    /// <summary>
    /// Set CATALOG_TEST_MARIADB to use another server. The fallback expects the server on port
    /// 33306, with user and password catalog.
    /// </summary>
    private static readonly string Server = Environment.GetEnvironmentVariable("CATALOG_TEST_MARIADB")
        ?? "Server=127.0.0.1;Port=33306;User ID=catalog;Password=catalog";

    /// <summary>
    /// Each instance gets its own database name, so tests running in parallel never share tables.
    /// "N" gives 32 hex digits with no dashes, which is valid inside the backquotes.
    /// </summary>
    private readonly string database = "catalog_test_" + Guid.NewGuid().ToString("N");

    public Inventory(string rows)
    {
        Execute(Server, $"CREATE DATABASE `{database}`");
        // The rows are appended to the schema text and run as one batch, so they must be whole SQL
        // statements. An empty string loads the schema alone.
        Execute(ConnectionString, File.ReadAllText(Path.Combine(Root, "src", "Database", "InventorySchema.sql")) + rows);
        Directory.CreateDirectory(TemporaryDirectory);
    }

    public static string Root { get; } = FindRoot();

    public string ConnectionString => $"{Server};Database={database}";

    public string TemporaryDirectory { get; } = Path.Combine(Path.GetTempPath(), "catalog-ng-tests", Guid.NewGuid().ToString("N"));

    public JObject Job(string apiBaseUrl = "http://127.0.0.1:9") => new JObject
    {
        ["ConnectionString"] = ConnectionString,
        ["drivertype"] = "mariadb",
        ["SQLTimeout"] = 1,
        ["CatalogDbName"] = "catalog-tests",
        ["APIBaseUrl"] = apiBaseUrl,
        ["MaxRetries"] = 1
    };

    public async Task<Dictionary<string, List<Dictionary<string, string>>>> RunAsync(JObject job, JObject task)
    {
        var configuration = new Configuration { TemporaryFilesDirectory = TemporaryDirectory };
        var files = await new CatalogCollector().ExtractAsync(configuration,
            new TaskToExecute { SqlCommandTimeout = 30, JobParameters = job, TaskParameters = task }, default, new Reporter());
        // ToDictionary throws if two output files have the same name once the extension is
        // removed.
        return files.ToDictionary(f => Path.GetFileNameWithoutExtension(f), ReadCsv);
    }

    public void Dispose()
    {
        // IF EXISTS and the directory check let Dispose run a second time without throwing.
        Execute(Server, $"DROP DATABASE IF EXISTS `{database}`");
        if (Directory.Exists(TemporaryDirectory))
            Directory.Delete(TemporaryDirectory, true);
    }

    private static List<Dictionary<string, string>> ReadCsv(string path)
    {
        var lines = File.ReadAllLines(path).Select(Split).ToList();
        // The first line is the header. Zip stops at the shorter list, so extra cells are dropped
        // and missing cells leave their keys out. An empty file gives no rows, because lines[0] is
        // only read for each data row.
        return lines.Skip(1).Select(cells => lines[0].Zip(cells).ToDictionary(c => c.First, c => c.Second)).ToList();
    }

    /// <summary>
    /// Each physical line is one record. Inside quotes, a doubled quote becomes one quote and
    /// commas stay in the cell: a,"b,""c""" gives a and b,"c".
    /// </summary>
    private static List<string> Split(string line)
    {
        var cells = new List<string>();
        var cell = new System.Text.StringBuilder();
        var quoted = false;
        for (var i = 0; i < line.Length; i++)
        {
            var c = line[i];
            if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"') { cell.Append('"'); i++; }
            else if (c == '"') quoted = !quoted;
            else if (c == ',' && !quoted) { cells.Add(cell.ToString()); cell.Clear(); }
            else cell.Append(c);
        }
        // The last cell is added after the loop. A trailing comma therefore yields an empty final
        // cell, and an empty line yields one empty cell.
        cells.Add(cell.ToString());
        return cells;
    }

    private static void Execute(string connectionString, string sql)
    {
        // This lets scripts use @ user variables, which MySqlConnector otherwise rejects as
        // undefined parameters.
        using var connection = new MySqlConnection(connectionString + ";AllowUserVariables=true");
        connection.Open();
        using var command = new MySqlCommand(sql, connection);
        command.ExecuteNonQuery();
    }

    private static string FindRoot()
    {
        var directory = new DirectoryInfo(AppContext.BaseDirectory);
        // The loop walks up from the build output. If no ancestor holds the schema, directory
        // becomes null and this throws NullReferenceException.
        while (!File.Exists(Path.Combine(directory.FullName, "src", "Database", "InventorySchema.sql")))
            directory = directory.Parent;
        return directory.FullName;
    }

    private sealed class Reporter : ITaskStatusReporter
    {
        public Task ReportProgressAsync(float progress) => Task.CompletedTask;
    }
}
