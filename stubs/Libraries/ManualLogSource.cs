// Stand-in for BepInEx's ManualLogSource, which the mod loader provides in use: it writes each message to the
// console with its level and the source name.
using System;

namespace BepInEx.Logging;

public class ManualLogSource
{
    private readonly string _sourceName;

    public ManualLogSource(string sourceName)
    {
        _sourceName = sourceName;
    }

    public void LogDebug(string message) => Write("Debug", message);
    public void LogInfo(string message) => Write("Info", message);
    public void LogWarning(string message) => Write("Warning", message);
    public void LogError(string message) => Write("Error", message);

    private void Write(string level, string message) => Console.WriteLine($"[{level,-7}:{_sourceName,10}] {message}");
}
