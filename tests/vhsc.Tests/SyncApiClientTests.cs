using BepInEx.Logging;
using Xunit;

namespace vhsc.Tests;

public class SyncApiClientTests
{
    private static readonly ManualLogSource Log = new("test");

    /// <summary>
    /// With a null sync path, the client is expected to append the default path to whatever path
    /// the base URL already carries. For example, url + "/sync" must reach
    /// "/sync/api/vhserver/player".
    /// </summary>
    [Theory]
    [InlineData("", "/api/vhserver/player")]
    [InlineData("/sync", "/sync/api/vhserver/player")]
    public async Task UploadedCharacterDownloadsWithTheSameBytes(string basePath, string syncPath)
    {
        var (_, url) = await Service.StartAsync("--SyncPath=" + syncPath);
        var client = new SyncApiClient(url + basePath, null, 5000, Log, "");

        Assert.True(client.TryUpload("7656", "Ragnar", new byte[] { 1, 2, 3 }, new byte[] { 4, 5 }, 42));
        Assert.True(client.TryDownload("7656", "Ragnar", out var profile, out var inventory));

        Assert.Equal(new byte[] { 1, 2, 3 }, profile);
        Assert.Equal(new byte[] { 4, 5 }, inventory);
    }

    [Fact]
    public async Task NamespaceIsMatchedTrimmedAndLowerCasedAndEmptyInventoryComesBackNull()
    {
        var (_, url) = await Service.StartAsync();

        // The namespace " Hardcore " must later match "hardcore" and miss "softcore", so trimming
        // and lower-casing are expected. The empty inventory sent here must come back as null, not
        // as an empty array.
        Assert.True(new SyncApiClient(url, null, 5000, Log, " Hardcore ")
            .TryUpload("7656", "Ragnar", new byte[] { 1 }, Array.Empty<byte>(), 42));

        Assert.True(new SyncApiClient(url, null, 5000, Log, "hardcore")
            .TryDownload("7656", "Ragnar", out var profile, out var inventory));
        Assert.Equal(new byte[] { 1 }, profile);
        Assert.Null(inventory);
        Assert.False(new SyncApiClient(url, null, 5000, Log, "softcore").TryDownload("7656", "Ragnar", out _, out _));
    }

    [Fact]
    public async Task UnknownCharacterDownloadsNothing()
    {
        var (_, url) = await Service.StartAsync();

        // A miss must return false with an empty profile and a null inventory.
        Assert.False(new SyncApiClient(url, null, 5000, Log, "").TryDownload("1", "Nobody", out var profile, out var inventory));

        Assert.Empty(profile);
        Assert.Null(inventory);
    }

    [Theory]
    [InlineData("")]
    [InlineData("not a url")]
    [InlineData("http://127.0.0.1:1")]
    public void BlankInvalidOrUnreachableBaseUrlFails(string baseUrl)
    {
        var client = new SyncApiClient(baseUrl, null, 5000, Log, "");

        Assert.Equal(baseUrl.StartsWith("http"), client.IsEnabled);
        Assert.False(client.TryUpload("7656", "Ragnar", new byte[] { 1 }, new byte[] { 2 }, 42));
        Assert.False(client.TryDownload("7656", "Ragnar", out _, out _));
    }
}
