// Stand-in for the Radar catalog web API: serves the catalog in catalog.json on the address given first
// (for example http://127.0.0.1:5080); a second argument names another catalog file.
using CatalogApi;

if (args.Length == 0)
{
    Console.Error.WriteLine("usage: CatalogApi <url> [catalog.json]");
    return 2;
}

var app = CatalogApiServer.Build(args[0], args.Length > 1 ? args[1] : null);
app.Run();
return 0;
