/*
 * Moves a character's profile bytes and optional inventory bytes to and from an HTTP endpoint,
 * base64-encoded inside JSON. The constructor normalizes the base URL, path, timeout and
 * namespace, and leaves the client disabled if the base URL is blank or invalid. IsEnabled gates
 * both transfers: TryDownload issues a GET with query parameters, and TryUpload POSTs the same
 * identity with the encoded data. Both block the calling thread and report every failure as false
 * after logging, instead of throwing.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using BepInEx.Logging;

namespace vhsc
{
    public class SyncApiClient
    {
        /// <summary>
        /// This client is shared by all instances, and each call applies its own timeout through a
        /// cancellation token.
        /// </summary>
        private static readonly HttpClient HttpClient = new HttpClient();

        /// <summary>
        /// Stays null, which makes IsEnabled false, when the base URL is blank or fails to parse.
        /// </summary>
        private readonly Uri? _baseUri;
        private readonly string _path = "/api/vhserver/player";
        private readonly string _profileNamespace;
        private readonly ManualLogSource _log;
        private readonly TimeSpan _timeout;

        public SyncApiClient(string? baseUrl, string? path, int timeoutMs, ManualLogSource log, string profileNamespace)
        {
            _log = log;
            // The timeout is clamped to at least one second: 250 gives 1 s, 5000 gives 5 s, and
            // zero or negative values also give 1 s.
            _timeout = TimeSpan.FromMilliseconds(Math.Max(1000, timeoutMs));
            // The namespace is trimmed and lowercased, so " Season2 " becomes "season2"; null
            // becomes empty, which drops the query parameter on download.
            _profileNamespace = (profileNamespace ?? string.Empty).Trim().ToLowerInvariant();
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                _log.LogDebug("Sync API disabled: base URL missing");
                return;
            }

            try
            {
                _baseUri = new Uri(baseUrl!.TrimEnd('/') + "/");
            }
            catch (Exception ex)
            {
                _log.LogWarning("Sync API disabled: invalid base URL (" + ex.Message + ")");
            }

            // A leading "/" is added so the stored path has one form; each request trims it so the
            // path resolves under the base path.
            _path = string.IsNullOrWhiteSpace(path) ? _path : (path!.StartsWith("/") ? path : "/" + path);
        }

        public bool IsEnabled => _baseUri != null;

        public bool TryDownload(string steamId, string characterName, out byte[] profileBytes, out byte[]? inventoryBytes)
        {
            // Outputs are set before any return, so a failed call still yields an empty array and
            // null.
            profileBytes = Array.Empty<byte>();
            inventoryBytes = null;
            if (!IsEnabled)
            {
                _log.LogInfo("Sync API client not enabled; skipping download");
                return false;
            }

            try
            {
                var namespaceQuery = string.IsNullOrWhiteSpace(_profileNamespace)
                    ? string.Empty
                    : "&profile_namespace=" + Uri.EscapeDataString(_profileNamespace);

                var url = new Uri(_baseUri!, _path.TrimStart('/') + "?steam_id=" + Uri.EscapeDataString(steamId) +
                                             "&character_name=" + Uri.EscapeDataString(characterName) +
                                             namespaceQuery);
                // When the timeout elapses, the send is cancelled and the resulting exception
                // lands in the catch below, which returns false.
                using var cts = new CancellationTokenSource(_timeout);
                using var req = new HttpRequestMessage(HttpMethod.Get, url);
                var response = HttpClient.SendAsync(req, cts.Token).GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                {
                    _log.LogDebug($"Sync API download failed ({(int)response.StatusCode} {response.ReasonPhrase})");
                    return false;
                }

                var json = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                var dto = fastJSON.JSON.ToObject<SyncGetResponse>(json);
                if (dto == null || string.IsNullOrWhiteSpace(dto.profileBase64))
                {
                    _log.LogDebug("Sync API download empty response");
                    return false;
                }

                // Malformed base64 throws and is caught; if only the inventory fails, profileBytes
                // is already filled although false is returned.
                profileBytes = Convert.FromBase64String(dto.profileBase64);
                if (!string.IsNullOrWhiteSpace(dto.inventoryBase64))
                {
                    inventoryBytes = Convert.FromBase64String(dto.inventoryBase64);
                }
                return true;
            }
            catch (Exception ex)
            {
                _log.LogWarning("Sync API download error: " + ex.Message);
                return false;
            }
        }

        public bool TryUpload(string steamId, string characterName, byte[] profileBytes, byte[] inventoryBytes,
            long lastModifiedTicks)
        {
            if (!IsEnabled)
            {
                _log.LogInfo("Sync API client not enabled; skipping upload");
                return false;
            }

            try
            {
                // The leading "/" is stripped so the path resolves under the base path, as in the
                // download.
                var url = new Uri(_baseUri!, _path.TrimStart('/'));
                // An empty or null inventory is sent as a null inventoryBase64, and the namespace
                // field is set even when empty.
                var payload = new SyncPutRequest
                {
                    steam_id = steamId,
                    character_name = characterName,
                    profile_namespace = _profileNamespace,
                    lastModifiedTicks = lastModifiedTicks,
                    profileBase64 = Convert.ToBase64String(profileBytes),
                    inventoryBase64 = inventoryBytes != null && inventoryBytes.Length > 0
                        ? Convert.ToBase64String(inventoryBytes)
                        : null
                };

                var json = fastJSON.JSON.ToJSON(payload);
                using var content = new StringContent(json, Encoding.UTF8, "application/json");
                using var cts = new CancellationTokenSource(_timeout);
                // Success depends only on the status code; the response body is not read.
                var response = HttpClient.PostAsync(url, content, cts.Token).GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                {
                    _log.LogDebug($"Sync API upload failed ({(int)response.StatusCode} {response.ReasonPhrase})");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                _log.LogWarning("Sync API upload error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Property names are the JSON keys fastJSON matches, so renaming one changes the wire
        /// format; the same holds for SyncPutRequest.
        /// </summary>
        private class SyncGetResponse
        {
            public string? profileBase64 { get; set; }
            public string? inventoryBase64 { get; set; }
            public long lastModifiedTicks { get; set; }
        }

        private class SyncPutRequest
        {
            public string steam_id { get; set; } = string.Empty;
            public string character_name { get; set; } = string.Empty;
            public string profile_namespace { get; set; } = string.Empty;
            public long lastModifiedTicks { get; set; }
            public string profileBase64 { get; set; } = string.Empty;
            public string? inventoryBase64 { get; set; }
        }
    }
}
