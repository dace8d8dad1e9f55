/*
 * Sends a character's hardcore death to an HTTP endpoint as a JSON POST. The constructor resolves
 * the base URL once and uses "/hardmode" when no path is given. SendHardcoreDeathAsync skips the
 * send when there is no usable base URL; otherwise it hands off to PostJsonAsync, which serializes
 * with fastJSON, adds an optional bearer token and logs the outcome. Exceptions inside the send
 * are caught and logged instead of reaching the awaiting caller.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using BepInEx.Logging;

namespace vhsc
{
    public class HardcoreApiClient
    {
        /// <summary>
        /// One HttpClient is shared by every instance for the life of the process.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// Null disables sending; it is null when the base URL is blank or does not parse as an
        /// absolute URI.
        /// </summary>
        private readonly Uri? _baseUri;
        private readonly string _hardcorePath;
        private readonly string? _authToken;
        private readonly ManualLogSource _log;

        public HardcoreApiClient(string? baseUrl, string? hardcorePath, string? authToken, ManualLogSource log)
        {
            _authToken = authToken;
            _log = log;
            _hardcorePath = string.IsNullOrWhiteSpace(hardcorePath) ? "/hardmode" : hardcorePath;

            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                _log.LogDebug("[vhsc] API BaseUrl is empty; hardcore death events will not be sent.");
                _baseUri = null;
            }
            else if (!Uri.TryCreate(baseUrl, UriKind.Absolute, out _baseUri))
            {
                _log.LogError("[vhsc] Invalid API BaseUrl: " + baseUrl);
                _baseUri = null;
            }
        }

        public Task SendHardcoreDeathAsync(HardcoreDeathPayload payload)
        {
            if (_baseUri == null)
            {
                return Task.CompletedTask;
            }

            return PostJsonAsync(_hardcorePath, payload);
        }

        private async Task PostJsonAsync<T>(string relativePath, T payload)
        {
            try
            {
                var url = new Uri(_baseUri!, relativePath);
                var body = fastJSON.JSON.ToJSON(payload);
                var request = new HttpRequestMessage(HttpMethod.Post, url)
                {
                    Content = new StringContent(body, Encoding.UTF8, "application/json")
                };
                if (!string.IsNullOrWhiteSpace(_authToken))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _authToken);
                }

                if (payload is HardcoreDeathPayload death)
                {
                    _log.LogInfo($"[vhsc] Sending hardcore death for {death.CharacterName} ({death.PlayerId}) to {url}.");
                }

                var response = await Client.SendAsync(request).ConfigureAwait(false);

                if (!response.IsSuccessStatusCode)
                {
                    _log.LogWarning($"[vhsc] Hardcore API responded {(int)response.StatusCode} {response.ReasonPhrase}");
                }
                else
                {
                    _log.LogInfo($"[vhsc] Hardcore API responded {(int)response.StatusCode}");
                }
            }
            catch (Exception ex)
            {
                // URI building, serialization and network failures all end here, and only the
                // exception message is logged.
                _log.LogError("[vhsc] Failed to POST hardcore death: " + ex.Message);
            }
        }
    }
}
