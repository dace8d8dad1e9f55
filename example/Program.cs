// Plays the host's part: in use the mod loader and the game create the clients and call them. This program builds
// the real clients from environment variables and runs one command.
using System;
using System.IO;
using BepInEx.Logging;
using vhsc;

const string usage = "usage: death FILE | upload STEAM_ID CHARACTER PROFILE_FILE [INVENTORY_FILE]"
                     + " | download STEAM_ID CHARACTER PROFILE_OUT [INVENTORY_OUT] | template FILE";

// The clients write their log lines through this source under the name "vhsc".
var log = new ManualLogSource("vhsc");
var baseUrl = Environment.GetEnvironmentVariable("VHSC_BASE_URL");
// If VHSC_TIMEOUT_MS is unset or not a whole number, TryParse leaves timeoutMs at 0, and that 0 is
// passed to SyncApiClient unchanged.
int.TryParse(Environment.GetEnvironmentVariable("VHSC_TIMEOUT_MS"), out var timeoutMs);
var hardcoreClient = new HardcoreApiClient(baseUrl, Environment.GetEnvironmentVariable("VHSC_HARDCORE_PATH"),
    Environment.GetEnvironmentVariable("VHSC_AUTH_TOKEN"), log);
// The null-forgiving operator only silences the compiler, so an unset VHSC_PROFILE_NAMESPACE still
// passes null.
var syncClient = new SyncApiClient(baseUrl, Environment.GetEnvironmentVariable("VHSC_SYNC_PATH"), timeoutMs, log,
    Environment.GetEnvironmentVariable("VHSC_PROFILE_NAMESPACE")!);

// The list patterns match on the argument count and the first word. Any other shape falls to the
// usage text.
switch (args)
{
    case ["death", var file]:
        // The file's JSON is read into a HardcoreDeathPayload. The program exits with 0 whenever
        // the awaited send finishes without throwing.
        await hardcoreClient.SendHardcoreDeathAsync(fastJSON.JSON.ToObject<HardcoreDeathPayload>(File.ReadAllText(file)));
        return 0;

    // The rest slice holds the optional inventory path. For example, "upload 7656 Ragnar p.fch"
    // leaves rest empty, so an empty inventory is sent. A fifth argument fails the guard and falls
    // to the usage text.
    case ["upload", var steamId, var character, var profileFile, .. var rest] when rest.Length <= 1:
    {
        var inventory = rest.Length == 1 ? File.ReadAllBytes(rest[0]) : Array.Empty<byte>();
        // The profile file's last write time, in UTC ticks, is sent as the modification stamp.
        var uploaded = syncClient.TryUpload(steamId, character, File.ReadAllBytes(profileFile), inventory,
            File.GetLastWriteTimeUtc(profileFile).Ticks);
        Console.WriteLine("upload: " + uploaded);
        return uploaded ? 0 : 1;
    }

    case ["download", var steamId, var character, var profileOut, .. var rest] when rest.Length <= 1:
    {
        var downloaded = syncClient.TryDownload(steamId, character, out var profile, out var inventory);
        if (downloaded)
        {
            File.WriteAllBytes(profileOut, profile);
            // A null inventory leaves INVENTORY_OUT untouched, and so does a missing output path.
            // The tests show that an inventory uploaded empty comes back null.
            if (inventory != null && rest.Length == 1)
            {
                File.WriteAllBytes(rest[0], inventory);
            }
        }

        Console.WriteLine($"download: {downloaded}; profile {profile.Length} bytes, inventory {(inventory == null ? "none" : inventory.Length + " bytes")}");
        return downloaded ? 0 : 1;
    }

    case ["template", var file]:
    {
        // This prints the template's contents, one line per entry, for example "skill Swords:
        // 12.5".
        var template = fastJSON.JSON.ToObject<PlayerTemplate>(File.ReadAllText(file));
        foreach (var skill in template.skills)
        {
            Console.WriteLine($"skill {skill.Key}: {skill.Value}");
        }

        foreach (var item in template.items)
        {
            Console.WriteLine($"item {item.Key}: {item.Value}");
        }

        foreach (var position in template.spawn)
        {
            Console.WriteLine($"spawn ({position.x}, {position.y}, {position.z})");
        }

        return 0;
    }

    // Exit code 2 marks bad usage, which keeps it apart from a failed upload or download (1).
    default:
        Console.WriteLine(usage);
        return 2;
}
