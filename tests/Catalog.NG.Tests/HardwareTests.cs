using Newtonsoft.Json.Linq;
using Xunit;

namespace Catalog.NG.Tests;

public class HardwareTests : IClassFixture<CatalogApiFixture>
{
    /// <summary>
    /// Rows 5 and 6 must never appear in UnusedHardwareMapping: row 5 has an empty rawUuid and row
    /// 6 has an ovaId.
    /// </summary>
    private const string Rows = @"
INSERT INTO hardware (id, rawUuid, manufacturer, model, typeHint, ovaId) VALUES
 ('b0000000-0000-4000-8000-000000000001', 'R1', 'Dell Inc.', 'Latitude 5520', 1, NULL),
 ('b0000000-0000-4000-8000-000000000002', 'R2', 'Dell Inc.', 'Latitude 5520', 1, NULL),
 ('b0000000-0000-4000-8000-000000000003', 'R3', 'Dell Inc.', 'Latitude 3300', NULL, NULL),
 ('b0000000-0000-4000-8000-000000000004', 'R4', 'Acme', 'Box 9000', 2, NULL),
 ('b0000000-0000-4000-8000-000000000005', '', 'Dell Inc.', 'Latitude 7420', 1, NULL),
 ('b0000000-0000-4000-8000-000000000006', 'R6', 'Dell Inc.', 'Latitude 7420', 1, 'known');";

    private readonly CatalogApiFixture api;

    public HardwareTests(CatalogApiFixture api) => this.api = api;

    [Fact]
    public async Task Hardware_writes_model_and_product_matches_and_skips_rows_without_raw_uuid()
    {
        using var inventory = new Inventory(Rows);

        var files = await inventory.RunAsync(inventory.Job(api.Url), new JObject { ["type"] = "Hardware" });

        var hardware = files["Hardware"];
        var model = Assert.Single(hardware, h => h["Status"] == "Model");
        Assert.Equal(("Latitude", "Latitude 5520", "Notebook", "100"), (model["Name"], model["Model"], model["Form"], model["Confidence"]));
        var product = Assert.Single(hardware, h => h["Status"] == "Product");
        Assert.Equal(("Latitude", "", "70"), (product["Name"], product["Model"], product["Confidence"]));
        Assert.Single(hardware, h => h["Status"] == "Unknown");
        // There is one Hardware entry per status: Model, Product and Unknown.
        Assert.Equal(3, hardware.Count);

        var manufacturer = Assert.Single(files["Manufacturer"]);
        // Both matches must point at the one Manufacturer row.
        Assert.Equal(("Dell", manufacturer["ManufacturerId"], manufacturer["ManufacturerId"]), (manufacturer["Name"], model["ManufacturerId"], product["ManufacturerId"]));

        var properties = files["HardwareProperty"].ToDictionary(p => p["PropertyId"], p => p["PropertyName"]);
        // OrderBy sorts the tuples by property name first, so the expected list is alphabetical.
        Assert.Equal(new[] { ("cpu", "Intel Core i5-1145G7"), ("memory", "16 GB"), ("weight", "1.59 kg") },
            files["HardwareHardwareProperty"].Where(v => v["HardwareId"] == model["HardwareId"]).Select(v => (properties[v["PropertyId"]], v["PropertyValue"])).OrderBy(p => p));

        Assert.Equal(2, files["Unspsc"].Count);
        Assert.Equal(4, files["HardwareUnspsc"].Count);
        var summaries = files["UnusedHardwareMapping"];
        Assert.Equal(new[] { "b0000000-0000-4000-8000-000000000001", "b0000000-0000-4000-8000-000000000002", "b0000000-0000-4000-8000-000000000003", "b0000000-0000-4000-8000-000000000004" },
            summaries.Select(s => s["HardwareSummaryId"]).OrderBy(id => id));
        // Rows 1 and 2 share the model Latitude 5520, so both map to the same Hardware entry.
        Assert.Equal(2, summaries.Count(s => s["HardwareId"] == model["HardwareId"]));
        // This equals the three Hardware entries above.
        Assert.Equal(3, files["UnusedHardware"].Count);
    }

    [Fact]
    public async Task A_product_match_takes_its_manufacturers_support_when_the_manufacturer_came_with_an_earlier_model()
    {
        using var inventory = new Inventory(Rows);

        // With one fingerprint per API call, the product match comes in a later batch than the
        // model that brought its manufacturer.
        var files = await inventory.RunAsync(inventory.Job(api.Url), new JObject { ["type"] = "Hardware", ["FingerprintBatchSize"] = 1 });

        Assert.Equal("Vendor", Assert.Single(files["Hardware"], h => h["Status"] == "Product")["Support"]);
    }

    [Fact]
    public async Task A_match_skipped_for_a_fingerprint_already_taken_does_not_hold_back_its_other_fingerprints()
    {
        using var inventory = new Inventory(Rows);
        // This gives the groups [2], [1, 2] and [1]. Group [1, 2] is skipped because 2 is already
        // taken, and row 1 must still be mapped by group [1].
        using var answering = CatalogApiFixture.Answering("/IdentifyHardware", CatalogApiFixture.OverlappingGroups("b0000000-0000-4000-8000-000000000001", "b0000000-0000-4000-8000-000000000002"));

        var files = await inventory.RunAsync(inventory.Job(answering.Url), new JObject { ["type"] = "Hardware" });

        Assert.Equal(new[] { "b0000000-0000-4000-8000-000000000001", "b0000000-0000-4000-8000-000000000002" },
            files["UnusedHardwareMapping"].Select(m => m["HardwareSummaryId"]).OrderBy(id => id));
    }

    [Fact]
    public async Task A_batchSize_that_is_not_a_multiple_of_the_fingerprint_batch_reads_no_more_hardware_than_it()
    {
        using var inventory = new Inventory(Rows);

        // 3 is not a multiple of 2. Reading must stop after 2 + 1 rows, not 2 + 2, so only ids 1
        // to 3 are mapped.
        var files = await inventory.RunAsync(inventory.Job(api.Url), new JObject { ["type"] = "Hardware", ["batchSize"] = 3, ["FingerprintBatchSize"] = 2 });

        Assert.Equal(new[] { "b0000000-0000-4000-8000-000000000001", "b0000000-0000-4000-8000-000000000002", "b0000000-0000-4000-8000-000000000003" },
            files["UnusedHardwareMapping"].Select(m => m["HardwareSummaryId"]).OrderBy(id => id));
    }

    [Fact]
    public async Task An_api_answer_that_cannot_be_read_is_logged_as_an_error()
    {
        using var inventory = new Inventory(Rows);
        // An empty JSON object instead of a list cannot be read as a hardware answer.
        using var answering = CatalogApiFixture.Answering("/IdentifyHardware", "{}");
        var appender = new log4net.Appender.MemoryAppender();
        // The memory appender collects every event logged in this assembly's log4net repository.
        log4net.Config.BasicConfigurator.Configure(log4net.LogManager.GetRepository(typeof(HardwareTests).Assembly), appender);

        await inventory.RunAsync(inventory.Job(answering.Url), new JObject { ["type"] = "Hardware" });

        Assert.Contains(appender.GetEvents(), e => e.Level == log4net.Core.Level.Error && e.RenderedMessage.StartsWith("Could not read the response of '" + answering.Url + "/IdentifyHardware"));
    }

    [Fact]
    public async Task A_failing_api_batch_fails_the_task_unless_raiseException_is_set()
    {
        using var inventory = new Inventory(Rows);
        // Every call goes to a path under /missing, which this test expects to fail.
        var job = inventory.Job(api.Url + "/missing");

        // Assert.ThrowsAsync passes only for exactly Exception, not for a derived type.
        await Assert.ThrowsAsync<Exception>(() => inventory.RunAsync(job, new JObject { ["type"] = "Hardware" }));

        // With raiseException set, the same failure is not thrown and the run gives no files.
        var files = await inventory.RunAsync(job, new JObject { ["type"] = "Hardware", ["raiseException"] = true });
        Assert.Empty(files);
    }
}
