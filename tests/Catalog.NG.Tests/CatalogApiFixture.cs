using System.Net;
using System.Net.Sockets;
using CatalogApi;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace Catalog.NG.Tests;

/// <summary>The catalog API stand-in, started in-process on 127.0.0.1.</summary>
public sealed class CatalogApiFixture : IDisposable
{
    private readonly WebApplication app;

    public CatalogApiFixture() : this(null, null)
    {
    }

    private CatalogApiFixture(string path, string answer)
    {
        // Port 0 makes the OS pick a free port. The listener is stopped again so that the web app
        // can bind that same port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = $"http://127.0.0.1:{port}";
        if (path == null)
        {
            app = CatalogApiServer.Build(Url);
        }
        else
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls(Url);
            builder.Logging.ClearProviders();
            app = builder.Build();
            app.MapPost(path, () => Results.Text(answer, "application/json"));
            // ASP.NET Core routing prefers the literal path over this catch-all, so only other
            // calls get the empty list.
            app.MapPost("/{**other}", () => Results.Text("[]", "application/json"));
        }
        // The constructor blocks until the server is listening, so a test can use Url at once.
        app.StartAsync().GetAwaiter().GetResult();
    }

    public string Url { get; }

    /// <summary>An API that answers POST <paramref name="path"/> with <paramref name="answer"/> and every other call with an empty list.</summary>
    public static CatalogApiFixture Answering(string path, string answer) => new(path, answer);

    /// <summary>Three Unknown groups with the fingerprints [second], [first, second] and [first], in that order.</summary>
    public static string OverlappingGroups(string first, string second) =>
        new JArray(new[] { new[] { second }, new[] { first, second }, new[] { first } }.Select(keys =>
            new JObject { ["status"] = "Unknown", ["fingerprints"] = new JArray(keys.Select(key => new JObject { ["refKey"] = key })) })).ToString();

    public void Dispose() => app.StopAsync().GetAwaiter().GetResult();
}
