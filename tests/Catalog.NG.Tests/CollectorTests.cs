using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG;
using Xunit;

namespace Catalog.NG.Tests;

public class CollectorTests
{
    [Fact]
    public void Identity_schemas_and_logo_come_from_the_collector()
    {
        var collector = new CatalogCollector();

        Assert.Equal("227CBE52-9179-433C-949C-C308F1C3D3C8", collector.GetId());
        Assert.Equal("Radar Catalog", collector.GetName());
        Assert.True(collector.IsEnabled());
        Assert.Equal(typeof(CatalogCollector).Assembly.GetName().Version.ToString(), collector.GetVersion());

        var job = collector.GetJobConfigurationSchema()["properties"].ToObject<Dictionary<string, object>>().Keys;
        // Assert.Equal compares in order. The job schema must hold exactly these keys, in this
        // order.
        Assert.Equal(new[] { "ConnectionString", "drivertype", "SQLTimeout", "CatalogDbName", "APIBaseUrl", "APITimeout", "MaxRetries", "max_batchsize" }, job);
        var task = collector.GetTaskConfigurationSchema()["properties"];
        Assert.Equal("Catalog", (string)task["type"]["category"]);
        Assert.Equal(100, (int)task["fingerprintBatchSize"]["default"]);

        var logo = collector.GetLogo();
        // A PNG file starts with byte 0x89 followed by the letters PNG, so this checks that the
        // logo is a PNG.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, logo.Take(4));
    }
}
