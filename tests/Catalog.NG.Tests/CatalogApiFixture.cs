using System.Net;
using System.Net.Sockets;
using CatalogApi;
using Microsoft.AspNetCore.Builder;

namespace Catalog.NG.Tests;

/// <summary>The catalog API stand-in, started in-process on 127.0.0.1.</summary>
public sealed class CatalogApiFixture : IDisposable
{
    private readonly WebApplication app;

    public CatalogApiFixture()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = $"http://127.0.0.1:{port}";
        app = CatalogApiServer.Build(Url);
        app.StartAsync().GetAwaiter().GetResult();
    }

    public string Url { get; }

    public void Dispose() => app.StopAsync().GetAwaiter().GetResult();
}
