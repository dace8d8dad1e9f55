// Stand-in for the web service that HardcoreApiClient and SyncApiClient talk to, which cannot be had here.
// It keeps death reports and characters in memory, in the clients' wire format. Settings: HardcorePath,
// SyncPath and Token, for example --SyncPath=/sync/api/vhserver/player --Token=secret.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace vhsc.Stubs;

public sealed class ApiServer
{
    public record SyncPut(string steam_id, string character_name, string? profile_namespace, long lastModifiedTicks,
        string? profileBase64, string? inventoryBase64);

    public record Character(string? profileBase64, string? inventoryBase64, long lastModifiedTicks);

    public ConcurrentQueue<JsonObject> Deaths { get; } = new();
    public ConcurrentDictionary<(string, string, string), Character> Characters { get; } = new();
    public WebApplication App { get; }

    public ApiServer(string[] args)
    {
        var app = App = WebApplication.Create(args);
        var token = app.Configuration["Token"];
        var syncPath = app.Configuration["SyncPath"] ?? "/api/vhserver/player";

        app.MapPost(app.Configuration["HardcorePath"] ?? "/hardmode", async (HttpRequest request) =>
        {
            if (!string.IsNullOrEmpty(token) && request.Headers.Authorization != "Bearer " + token)
            {
                return Results.Unauthorized();
            }

            var report = (await JsonNode.ParseAsync(request.Body))!.AsObject();
            Deaths.Enqueue(report);
            Console.WriteLine("Hardcore death: " + report.ToJsonString());
            return Results.Ok();
        });

        app.MapPost(syncPath, (SyncPut put) =>
        {
            Characters[(put.steam_id, put.character_name, put.profile_namespace ?? "")] =
                new Character(put.profileBase64, put.inventoryBase64, put.lastModifiedTicks);
            Console.WriteLine($"Kept {put.character_name} ({put.steam_id}) in namespace '{put.profile_namespace}'");
            return Results.Ok();
        });

        app.MapGet(syncPath, (string steam_id, string character_name, string? profile_namespace) =>
            Characters.TryGetValue((steam_id, character_name, profile_namespace ?? ""), out var character)
                ? Results.Ok(character)
                : Results.NotFound());
    }

    public static void Main(string[] args) => new ApiServer(args).App.Run();
}
