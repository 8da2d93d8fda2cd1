using Newtonsoft.Json.Linq;
using Xunit;

namespace Catalog.NG.Tests;

public class RelationsTests
{
    private const string Office = "11111111-1111-1111-1111-111111111111";
    private const string Firefox = "22222222-2222-2222-2222-222222222222";
    private const string Laptop = "33333333-3333-3333-3333-333333333333";
    private const string NoDevice = "44444444-4444-4444-4444-444444444444";

    [Fact]
    public async Task Merge_writes_one_row_per_device_and_software_sharing_a_hash()
    {
        // The expected rows come from the hashes table. pc-1 has h-office twice but gives one row,
        // and pc-4's hash matches no software. The relations row for pc-2 and Firefox adds
        // nothing, and h-office resolves to Office rather than to the entry with an empty device
        // id.
        using var inventory = new Inventory($@"
INSERT INTO tbl (id, gUID, deviceId, hash, name, evidence) VALUES
 ('{Office}', 'g-office', 'pc-1', 'h-office', 'Office', 'msi'),
 ('{Firefox}', 'g-firefox', 'pc-1', 'h-firefox', 'Firefox', 'msi'),
 ('{NoDevice}', 'g-nodevice', '', 'h-office', 'Office', 'msi');
INSERT INTO relations (deviceId, softwareGUID, hash) VALUES
 ('pc-1', 'g-office', 'h-office'), ('pc-2', 'g-firefox', 'h-firefox'), ('', 'g-nodevice', 'h-office');
INSERT INTO hashes (deviceId, hash, name) VALUES
 ('pc-1', 'h-office', 'a'), ('pc-1', 'h-office', 'b'), ('pc-2', 'h-office', 'a'), ('pc-3', 'h-firefox', 'a'), ('pc-4', 'h-unknown', 'a');");

        var files = await inventory.RunAsync(inventory.Job(), new JObject { ["type"] = "Merge" });

        // Output order is not asserted, so rows are sorted by computer id, then by software id.
        var rows = files["DeviceSoftwareRelationsRow"].Select(r => (r["ComputerId"], r["SoftwareId"])).OrderBy(r => r).ToList();
        Assert.Equal(new[] { ("pc-1", Office), ("pc-2", Office), ("pc-3", Firefox) }, rows);
    }

    [Fact]
    public async Task MergeHardware_writes_device_hardware_rows_and_skips_an_empty_device_id()
    {
        // Only pc-1 and pc-4 fit the rule. The empty model is skipped, pc-2 has another vendor,
        // and Precision does not start with Lat.
        using var inventory = new Inventory($@"
INSERT INTO transformation (id, category, vendor, version, startsWith) VALUES (1, '{Laptop}', 'Dell', 1, 'Lat');
INSERT INTO devices (categoryId, type, manufacturer, version, attributeValue, model) VALUES
 (1, 'laptop', 'Dell', 2, 'Latitude 5520', 'pc-1'),
 (1, 'laptop', 'Dell', 2, 'Latitude 7420', ''),
 (1, 'laptop', 'HP', 2, 'Latitude 5520', 'pc-2'),
 (1, 'laptop', 'Dell', 2, 'Precision', 'pc-3'),
 (1, 'laptop', 'Dell', 2, 'Latitude 9430', 'pc-4');");

        // A batch size of 1 puts each device in its own batch, so matches from every batch must
        // reach the file.
        var files = await inventory.RunAsync(inventory.Job(), new JObject { ["type"] = "MergeHardware", ["max_batchsize"] = 1 });

        var rows = files["DeviceHardwareRelationsRow"].Select(r => (r["ComputerId"], r["HardwareId"])).OrderBy(r => r);
        Assert.Equal(new[] { ("pc-1", Laptop), ("pc-4", Laptop) }, rows);
    }

    [Fact]
    public async Task A_job_without_a_connection_string_fails_with_the_code_message()
    {
        using var inventory = new Inventory("");
        var job = inventory.Job();
        job.Remove("ConnectionString");

        // ThrowsAsync needs the exact exception type; a subclass fails the test.
        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => inventory.RunAsync(job, new JObject { ["type"] = "MergeHardware" }));

        Assert.Equal("Empty connection string!", error.Message);
    }

    [Fact]
    public async Task A_task_without_a_type_fails()
    {
        using var inventory = new Inventory("");

        var error = await Assert.ThrowsAsync<Exception>(() => inventory.RunAsync(inventory.Job(), new JObject()));

        Assert.Equal("Missing parameter task type!", error.Message);
    }
}
