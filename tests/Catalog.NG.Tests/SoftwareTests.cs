using Newtonsoft.Json.Linq;
using Xunit;

namespace Catalog.NG.Tests;

/// <summary>
/// All tests in this class share one CatalogApiFixture instance.
/// </summary>
public class SoftwareTests : IClassFixture<CatalogApiFixture>
{
    /// <summary>
    /// There are five summaries. The two Firefox rows share hash h1 and become one catalog entry,
    /// so five mapping rows point at four Software rows.
    /// </summary>
    private const string Rows = @"
INSERT INTO tbl (id, gUID, deviceId, hash, name, evidence, version, publisher, language) VALUES
 ('a0000000-0000-4000-8000-000000000001', 'g1', 'pc-1', 'h1', 'Mozilla Firefox', 'msi', '115.0', 'Mozilla Foundation', NULL),
 ('a0000000-0000-4000-8000-000000000002', 'g2', 'pc-2', 'h1', 'Firefox', 'arp', '115.0', 'Mozilla Foundation', NULL),
 ('a0000000-0000-4000-8000-000000000003', 'g3', 'pc-1', 'h3', 'Microsoft Office Professional Plus 2016', 'msi', '16.0.4266.1001', 'Microsoft Corporation', '1033'),
 ('a0000000-0000-4000-8000-000000000004', 'g4', 'pc-2', 'h4', 'Microsoft Visual C++ 2015-2019 Redistributable (x64)', 'msi', '14.29', 'Microsoft Corporation', NULL),
 ('a0000000-0000-4000-8000-000000000005', 'g5', 'pc-3', 'h5', 'Acme Inventory Tool', 'linuxpkg', '2.1', 'Acme', NULL);";

    private readonly CatalogApiFixture api;

    public SoftwareTests(CatalogApiFixture api) => this.api = api;

    [Fact]
    public async Task Software_writes_the_catalog_tables_from_the_matches()
    {
        using var inventory = new Inventory(Rows);

        var files = await inventory.RunAsync(inventory.Job(api.Url), new JObject { ["type"] = "Software" });

        var software = files["Software"];
        var firefox = Assert.Single(software, s => s["Name"] == "Firefox");
        Assert.Equal(("Success", "115.0", "Mozilla", "100"), (firefox["Status"], firefox["Version"], firefox["Vendor"], firefox["Confidence"]));
        var office = Assert.Single(software, s => s["Name"] == "Office Professional Plus");
        Assert.Equal(("English", "Commercial"), (office["Language"], office["License"]));
        Assert.Equal(new[] { "Ignore", "Success", "Success", "Unknown" }, software.Select(s => s["Status"]).OrderBy(s => s));

        var mapping = files["SoftwareCatalogSoftwareMapping"];
        Assert.Equal(5, mapping.Count);
        Assert.Equal(new[] { "a0000000-0000-4000-8000-000000000001", "a0000000-0000-4000-8000-000000000002" },
            mapping.Where(m => m["CatalogSoftwareId"] == firefox["SoftwareId"]).Select(m => m["SoftwareSummaryId"]).OrderBy(id => id));
        Assert.Equal("2", Assert.Single(mapping, m => m["IgnoreReason"] != "")["IgnoreReason"]);

        Assert.Equal(new[] { "Microsoft", "Mozilla" }, files["SoftwareManufacturer"].Select(m => m["Name"]).OrderBy(n => n));
        Assert.Equal(firefox["ManufacturerId"], Assert.Single(files["SoftwareManufacturer"], m => m["Name"] == "Mozilla")["ManufacturerId"]);
        var freeware = Assert.Single(files["SoftwareLicense"], l => l["Title"] == "Freeware");
        Assert.Contains(files["SoftwareLicenseRelation"], r => r["LicenseId"] == freeware["LicenseId"] && r["SoftwareId"] == firefox["SoftwareId"]);
        Assert.Equal(3, files["SoftwareFunction"].Count);
        Assert.Contains(files["SoftwareFunctionRelation"], r => r["SoftwareId"] == firefox["SoftwareId"] && r["IsMain"] == "true");
        Assert.Equal(new[] { "43232300", "43232303" }, files["SoftwareUnspscRelation"].Where(r => r["SoftwareId"] == firefox["SoftwareId"]).Select(r => r["UnspscKey"]).OrderBy(k => k));
        Assert.Equal(4, files["SoftwareUnspsc"].Count);
        Assert.Equal(3, files["SoftwareIgnoreReason"].Count);

        // Ordinal compares characters, so 21716 sorts before 4863 because '2' comes before '4'.
        Assert.Equal(new[] { "CVE-2023-21716", "CVE-2023-4863", "CVE-2023-5217" }, files["SoftwareVulnerability"].Select(v => v["CveId"]).OrderBy(id => id, StringComparer.Ordinal));
        Assert.Equal(new[] { "CWE-122", "CWE-787" }, files["SoftwareCwe"].Select(c => c["CweId"]).OrderBy(id => id));
        Assert.Equal(new[] { "CVE-2023-4863", "CVE-2023-5217" },
            files["SoftwareVulnerabilityRelation"].Where(r => r["SoftwareId"] == firefox["SoftwareId"]).Select(r => r["CveId"]).OrderBy(id => id));
    }

    [Fact]
    public async Task Software_without_collectVulnerabilities_writes_no_vulnerability_tables()
    {
        using var inventory = new Inventory(Rows);

        // With collectVulnerabilities off, the three vulnerability files are not written at all,
        // rather than written empty. The Software count stays at four.
        var files = await inventory.RunAsync(inventory.Job(api.Url), new JObject { ["type"] = "Software", ["collectVulnerabilities"] = false });

        Assert.Equal(4, files["Software"].Count);
        Assert.DoesNotContain("SoftwareVulnerability", files.Keys);
        Assert.DoesNotContain("SoftwareCwe", files.Keys);
        Assert.DoesNotContain("SoftwareVulnerabilityRelation", files.Keys);
    }

    [Fact]
    public async Task Software_flushes_records_past_the_threshold_into_the_same_files()
    {
        using var inventory = new Inventory(Rows);

        // A threshold of 0 flushes after every record. The counts must match an unflushed run, so
        // each flush appends to the same files instead of starting new ones.
        var files = await inventory.RunAsync(inventory.Job(api.Url), new JObject { ["type"] = "Software", ["threshold"] = 0, ["fingerprintBatchSize"] = 1 });

        Assert.Equal(4, files["Software"].Count);
        Assert.Equal(5, files["SoftwareCatalogSoftwareMapping"].Count);
        Assert.Equal(3, files["SoftwareVulnerability"].Count);
        // After piecemeal flushes, no function relation may refer to a software row that was never
        // written.
        Assert.All(files["SoftwareFunctionRelation"], r => Assert.Contains(files["Software"], s => s["SoftwareId"] == r["SoftwareId"]));
    }

    [Fact]
    public async Task A_batchSize_that_is_not_a_multiple_of_the_fingerprint_batch_reads_no_more_software_than_it()
    {
        using var inventory = new Inventory(Rows);

        // Fingerprint batches of 2 and 1 make up a batchSize of 3. Rounding up to two full batches
        // would read a fourth summary.
        var files = await inventory.RunAsync(inventory.Job(api.Url), new JObject { ["type"] = "Software", ["batchSize"] = 3, ["fingerprintBatchSize"] = 2 });

        Assert.Equal(new[] { "a0000000-0000-4000-8000-000000000001", "a0000000-0000-4000-8000-000000000002", "a0000000-0000-4000-8000-000000000003" },
            files["SoftwareCatalogSoftwareMapping"].Select(m => m["SoftwareSummaryId"]).OrderBy(id => id));
    }

    [Fact]
    public async Task A_match_skipped_for_a_fingerprint_already_taken_does_not_hold_back_its_other_fingerprints()
    {
        using var inventory = new Inventory(Rows);
        // The stub answers /IdentifySoftware with overlapping groups for summaries 1 and 2, and it
        // is disposed at the end of the test.
        using var answering = CatalogApiFixture.Answering("/IdentifySoftware", CatalogApiFixture.OverlappingGroups("a0000000-0000-4000-8000-000000000001", "a0000000-0000-4000-8000-000000000002"));

        var files = await inventory.RunAsync(inventory.Job(answering.Url), new JObject { ["type"] = "Software" });

        Assert.Equal(new[] { "a0000000-0000-4000-8000-000000000001", "a0000000-0000-4000-8000-000000000002" },
            files["SoftwareCatalogSoftwareMapping"].Select(m => m["SoftwareSummaryId"]).OrderBy(id => id));
    }

    [Fact]
    public async Task A_failing_api_batch_fails_the_task_unless_raiseException_is_set()
    {
        using var inventory = new Inventory(Rows);
        // Appending /missing makes every API call fail.
        var job = inventory.Job(api.Url + "/missing");

        await Assert.ThrowsAsync<Exception>(() => inventory.RunAsync(job, new JObject { ["type"] = "Software" }));

        // With raiseException set, the same failure returns no files instead of throwing.
        var files = await inventory.RunAsync(job, new JObject { ["type"] = "Software", ["raiseException"] = true });
        Assert.Empty(files);
    }
}
