// Stands in for the network's servers: the NAS configuration, the status/METAR service, the data API
// (ARTCC summaries and data), aliases, video maps, nav data, aircraft specs/CWT and the client's
// update feed, all served from the small hand-made files under data/; and the client hub at
// /hubs/client with its UDP endpoint on the same port, and a replay of an entity file (--entityFile=).
using System.Text.Json;
using NasServer;
using NasServer.Hubs;
using ProtoBuf;
using Quamerio.Nas.Data.Navigation;

const string JSON = "application/json";

var builder = WebApplication.CreateBuilder(new WebApplicationOptions
{
    Args = args,
    ContentRootPath = AppContext.BaseDirectory
});
if (builder.Configuration["urls"] is null)
{
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
}

builder.Services.AddSignalR().AddMessagePackProtocol();
builder.Services.AddSingleton<NetworkState>();

var app = builder.Build();
var dataPath = Path.Combine(AppContext.BaseDirectory, "data");
var navData = BuildNavData(Path.Combine(dataPath, "navdata.json"));

app.MapGet("/", (HttpRequest request) => ServeWithServerUrl(request, "nas-configuration.json"));
app.MapGet("/status", (HttpRequest request) => ServeWithServerUrl(request, "status.json"));
app.MapGet("/metar", (string id) => Results.Text(GetMetars(id.Split(',')), "text/plain"));
app.MapGet("/api/artcc-summaries", () => ServeFile("artcc-summaries.json", JSON));
app.MapGet("/api/artccs/{id}", (string id) => ServeFile($"artccs/{id}.json", JSON));
app.MapGet("/aliases/{id}.txt", (string id) => ServeFile($"aliases/{id}.txt", "text/plain"));
app.MapGet("/video-maps/{artccId}/{videoMapId}.geojson",
    (string artccId, string videoMapId) => ServeFile($"video-maps/{artccId}/{videoMapId}.geojson", "application/geo+json"));
app.MapGet("/nav-data", () => Results.Bytes(navData, "application/octet-stream"));
app.MapGet("/aircraft-specs", () => ServeFile("aircraft-specs.json", JSON));
app.MapGet("/aircraft-cwt", () => ServeFile("aircraft-cwt.json", JSON));
// Velopack's web source asks for releases.{channel}.json; an empty feed means no newer version.
app.MapGet("/releases.{channel}.json", () => Results.Text("{\"Assets\":[]}", JSON));
app.MapTowerCabImages(dataPath);
app.MapHub<ClientHub>("/hubs/client");
app.Lifetime.ApplicationStarted.Register(() => UdpEndpoint.Start(app.Urls, app.Lifetime.ApplicationStopping));
app.Lifetime.ApplicationStarted.Register(() => NexradFeed.Start(app.Services));
if (app.Configuration["entityFile"] is { } entityFile)
{
    app.Lifetime.ApplicationStarted.Register(() => EntityFeed.Start(app.Services, entityFile, app.Lifetime.ApplicationStopping));
}

app.Run();

IResult ServeFile(string relativePath, string contentType)
{
    var path = Path.Combine(dataPath, relativePath);
    return File.Exists(path) ? Results.File(path, contentType) : Results.NotFound();
}

// The configuration and status files name this server as "{server}", so their URLs follow the
// address the client used.
IResult ServeWithServerUrl(HttpRequest request, string relativePath)
{
    var text = File.ReadAllText(Path.Combine(dataPath, relativePath));
    return Results.Text(text.Replace("{server}", $"{request.Scheme}://{request.Host}"), JSON);
}

// One METAR per line in metars.txt; "{time}" becomes the current hour so the reports stay fresh.
string GetMetars(string[] ids)
{
    var time = DateTime.UtcNow.ToString("ddHH00Z");
    var lines = File.ReadAllLines(Path.Combine(dataPath, "metars.txt"))
        .Where(l => ids.Contains(l.Split(' ')[0], StringComparer.OrdinalIgnoreCase))
        .Select(l => l.Replace("{time}", time));
    return string.Join('\n', lines);
}

// The client reads nav data as protobuf through the Data part's NavDataSet, so the hand-written
// JSON is encoded with the same classes at startup.
static byte[] BuildNavData(string jsonPath)
{
    var navDataSet = JsonSerializer.Deserialize<NavDataSet>(File.ReadAllText(jsonPath), JsonSerializerOptions.Web)!;
    using var stream = new MemoryStream();
    Serializer.Serialize(stream, navDataSet);
    return stream.ToArray();
}
