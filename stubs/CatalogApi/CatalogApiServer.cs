// Stand-in for the Radar catalog web API. Every endpoint takes a POST with a JSON body and answers in the JSON
// names of the collector's model classes; what it answers follows from the posted fingerprints and the catalog file.
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace CatalogApi;

public static class CatalogApiServer
{
    public static WebApplication Build(string url, string catalogFile = null)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls(url);
        builder.Logging.ClearProviders();
        var app = builder.Build();
        var catalog = new Catalog(JObject.Parse(File.ReadAllText(catalogFile ?? Path.Combine(AppContext.BaseDirectory, "catalog.json"))));

        app.MapPost("/IdentifySoftware", async (HttpRequest request) => Json(catalog.MatchSoftware(await BodyAsync(request),
            Flag(request, "includeVulnerabilities"), Flag(request, "includeLatestVersion"))));
        app.MapPost("/Vulnerabilities", async (HttpRequest request) => Json(catalog.LookUpCves(await BodyAsync(request))));
        app.MapPost("/IdentifyHardware", async (HttpRequest request) => Json(catalog.MatchHardware(await BodyAsync(request))));
        app.MapPost("/IgnoreReasons", () => Json(catalog.IgnoreReasons));
        return app;
    }

    private static bool Flag(HttpRequest request, string name) => bool.TryParse(request.Query[name], out var value) && value;

    private static async Task<JArray> BodyAsync(HttpRequest request)
    {
        using var reader = new StreamReader(request.Body);
        return JToken.Parse(await reader.ReadToEndAsync()) as JArray ?? new JArray();
    }

    private static IResult Json(JToken token) => Results.Text(token.ToString(), "application/json");
}

/// <summary>The catalog file and the matching of fingerprints against it.</summary>
internal sealed class Catalog
{
    private readonly JObject data;

    public Catalog(JObject data) => this.data = data;

    public JArray IgnoreReasons => (JArray)data["ignoreReasons"];

    /// <summary>Groups the fingerprints by the catalog version they match; the others come back Ignore or Unknown.</summary>
    public JArray MatchSoftware(JArray fingerprints, bool includeVulnerabilities, bool includeLatestVersion)
    {
        var answer = new JArray();
        var groups = new Dictionary<string, JObject>();
        foreach (JObject fingerprint in fingerprints)
        {
            var name = (string)fingerprint["name"];
            var version = (string)fingerprint["version"];
            fingerprint["fingerPrintId"] = StableId("software", name, version, (string)fingerprint["publisher"]);

            var ignore = data["ignore"].FirstOrDefault(i => Same((string)i["name"], name));
            var product = data["products"].FirstOrDefault(p => Same((string)p["name"], name) || p["aliases"]?.Any(a => Same((string)a, name)) == true);
            var match = product?["versions"].FirstOrDefault(v => Same((string)v["productVersion"], version)
                && (v["languageCode"] == null || Same((string)v["languageCode"], (string)fingerprint["languageCode"])));
            if (ignore != null || match == null)
            {
                answer.Add(new JObject
                {
                    ["status"] = ignore != null ? "Ignore" : "Unknown",
                    ["ignoreReason"] = ignore?["ignoreReason"],
                    ["fingerprints"] = new JArray(fingerprint),
                    ["matches"] = new JArray()
                });
                continue;
            }

            var versionId = (string)match["versionId"];
            if (!groups.TryGetValue(versionId, out var group))
            {
                var manufacturer = Find("manufacturers", "manufacturerId", product["manufacturer"]);
                var publisher = (string)fingerprint["publisher"];
                var versionMatch = new JObject
                {
                    ["confidence"] = publisher != null && publisher.Contains((string)manufacturer["name"], StringComparison.OrdinalIgnoreCase) ? 100 : 90,
                    ["version"] = Version(product, match)
                };
                if (includeLatestVersion)
                    versionMatch["latestVersion"] = Version(product, product["versions"].OrderBy(v => (DateTime?)v["releaseDate"]).Last());
                group = new JObject { ["status"] = "Success", ["fingerprints"] = new JArray(), ["matches"] = new JArray(versionMatch) };
                if (includeVulnerabilities && match["cves"] is JArray cves && cves.Count > 0)
                    group["vulnerabilities"] = new JObject { [versionId] = cves };
                groups.Add(versionId, group);
                answer.Add(group);
            }
            ((JArray)group["fingerprints"]).Add(fingerprint);
        }
        return answer;
    }

    public JArray LookUpCves(JArray ids) => new JArray(ids.Select(id => data["cves"].FirstOrDefault(c => (string)c["id"] == (string)id))
        .Where(cve => cve != null)
        .Select(cve =>
        {
            var entity = (JObject)cve.DeepClone();
            entity["cwe"] = Find("cwes", "id", cve["cwe"]);
            return entity;
        }));

    /// <summary>Model when manufacturer and model match a catalog model, Product when only the product matches, else Unknown.</summary>
    public JArray MatchHardware(JArray fingerprints)
    {
        var answer = new JArray();
        var groups = new Dictionary<string, JObject>();
        foreach (JObject fingerprint in fingerprints)
        {
            var manufacturerName = (string)fingerprint["manufacturer"] ?? string.Empty;
            var modelName = (string)fingerprint["model"] ?? string.Empty;
            fingerprint["hardwareFingerprintId"] = StableId("hardware", manufacturerName, modelName);

            var products = data["hardwareProducts"].Where(p =>
                manufacturerName.Contains((string)Find("manufacturers", "manufacturerId", p["manufacturer"])["name"], StringComparison.OrdinalIgnoreCase)).ToList();
            var model = products.SelectMany(p => p["models"]).FirstOrDefault(m => Same((string)m["name"], modelName));
            var product = model?.Parent.Parent.Parent ?? products.FirstOrDefault(p => modelName.StartsWith((string)p["name"], StringComparison.OrdinalIgnoreCase));

            var key = (string)(model?["hardwareModelId"] ?? product?["hardwareProductId"]);
            if (key == null)
            {
                answer.Add(new JObject { ["status"] = "Unknown", ["fingerprints"] = new JArray(fingerprint) });
                continue;
            }
            if (!groups.TryGetValue(key, out var group))
            {
                group = new JObject { ["fingerprints"] = new JArray() };
                if (model != null)
                {
                    var hardwareModel = (JObject)model.DeepClone();
                    hardwareModel["hardwareProduct"] = HardwareProduct(product);
                    group["status"] = "Model";
                    group["modelMatch"] = new JObject { ["confidence"] = 100, ["hardwareModel"] = hardwareModel };
                }
                else
                {
                    group["status"] = "Product";
                    group["productMatch"] = new JObject { ["confidence"] = 70, ["hardwareProduct"] = HardwareProduct(product) };
                }
                groups.Add(key, group);
                answer.Add(group);
            }
            ((JArray)group["fingerprints"]).Add(fingerprint);
        }
        return answer;
    }

    private JObject Version(JToken product, JToken version)
    {
        var answer = (JObject)version.DeepClone();
        answer.Remove("cves");
        answer["product"] = Product(product);
        answer["functions"] = new JArray(version["functions"]?.Select(id => Find("functions", "functionId", id)) ?? []);
        if (version["licenseClassification"] != null)
            answer["licenseClassification"] = Find("licenseClassifications", "licenseClassificationId", version["licenseClassification"]);
        return answer;
    }

    private JObject Product(JToken product)
    {
        var answer = (JObject)product.DeepClone();
        answer.Remove("versions");
        answer.Remove("aliases");
        answer["manufacturer"] = Find("manufacturers", "manufacturerId", product["manufacturer"]);
        answer["licenseClassification"] = Find("licenseClassifications", "licenseClassificationId", product["licenseClassification"]);
        answer["mainFunction"] = Find("functions", "functionId", product["mainFunction"]);
        answer["unspscClass"] = Find("unspsc", "key", product["unspscClass"]);
        answer["unspscCommodity"] = Find("unspsc", "key", product["unspscCommodity"]);
        return answer;
    }

    private JObject HardwareProduct(JToken product)
    {
        var answer = Product(product);
        answer.Remove("models");
        return answer;
    }

    private JObject Find(string list, string idName, JToken id) =>
        id == null ? null : (JObject)data[list].FirstOrDefault(item => (string)item[idName] == (string)id)?.DeepClone();

    private static bool Same(string left, string right) => string.Equals(left, right, StringComparison.OrdinalIgnoreCase);

    private static string StableId(params string[] parts) =>
        new Guid(MD5.HashData(Encoding.UTF8.GetBytes(string.Join("|", parts)))).ToString();
}
