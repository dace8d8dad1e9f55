using vhsc.Stubs;

namespace vhsc.Tests;

/// <summary>
/// Starts the web service stand-in in-process on a free loopback port.
/// </summary>
internal static class Service
{
    public static async Task<(ApiServer Server, string Url)> StartAsync(params string[] settings)
    {
        var server = new ApiServer(settings.Concat(new[] { "--urls=http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" }).ToArray());
        await server.App.StartAsync();
        return (server, server.App.Urls.Single());
    }
}
