using BepInEx.Logging;
using Xunit;

namespace vhsc.Tests;

public class HardcoreApiClientTests
{
    private static readonly ManualLogSource Log = new("test");

    [Fact]
    public async Task DeathReportArrivesUnderThePayloadNamesWithTheToken()
    {
        var (server, url) = await Service.StartAsync("--Token=secret");
        var payload = new HardcoreDeathPayload
        {
            PlayerId = "76561198000000001",
            CharacterName = "Ragnar",
            Location = new DeathLocation { X = 1.5f, Y = 30f, Z = -2f },
            Skills = { ["Swords"] = 20f }
        };

        await new HardcoreApiClient(url, null, "secret", Log).SendHardcoreDeathAsync(payload);

        // Assert.Single also proves that exactly one report was kept.
        var report = Assert.Single(server.Deaths);
        Assert.Equal("Ragnar", (string?)report["CharacterName"]);
        Assert.Equal("76561198000000001", (string?)report["PlayerId"]);
        Assert.Equal(1.5f, (float)report["Location"]!["X"]!);
        Assert.Equal(20f, (float)report["Skills"]!["Swords"]!);
    }

    [Fact]
    public async Task DeathReportIsRefusedWithAnotherTokenAndNotSentWithoutBaseUrl()
    {
        var (server, url) = await Service.StartAsync("--Token=secret");

        await new HardcoreApiClient(url, null, "other", Log).SendHardcoreDeathAsync(new HardcoreDeathPayload());
        // This client carries the accepted token, so if it sent anything the queue would not be
        // empty. The already-completed task shows that no request was started.
        var disabled = new HardcoreApiClient(" ", null, "secret", Log).SendHardcoreDeathAsync(new HardcoreDeathPayload());

        Assert.Empty(server.Deaths);
        Assert.True(disabled.IsCompleted);
    }
}
