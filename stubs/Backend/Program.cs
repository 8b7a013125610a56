// Stands in for the company's API server (issue 11): `dotnet run --project stubs/Backend -- --urls http://127.0.0.1:5080 --data stubs/Backend/seed.json`.
using System;
using Microsoft.Extensions.Hosting;
using RalraVan.Gestion.Backend;

string urls = "http://127.0.0.1:5080", data = "seed.json";
for (int i = 0; i + 1 < args.Length; i++)
{
    if (args[i] == "--urls") urls = args[i + 1];
    if (args[i] == "--data") data = args[i + 1];
}
var app = await BackendHost.StartAsync(urls, data);
Console.WriteLine("API stand-in listening on " + string.Join(", ", app.Urls) + "/gestion/api");
await app.WaitForShutdownAsync();
