/*
 * Fetches single words from an HTTP words API. Each public method builds a relative path from the
 * language's code and escaped names, and the private method sends the GET, maps 404 to null and
 * parses the JSON body into WordData. The HttpClient is passed in and shared, and this class never
 * disposes it.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PrettySpeech.Common.DTO.Api;
using PrettySpeech.Common.Enums;

namespace PrettySpeech.Common.Servicies.Api
{
    /// <summary>
    /// Client of the words API; the caller sets the HttpClient's BaseAddress.
    /// </summary>
    public class ApiExchanger
    {
        private readonly HttpClient _client;

        public ApiExchanger(HttpClient client)
        {
            _client = client;
        }

        public Task<WordData> GetWordDataAsync(string name, Language language)
        {
            // EscapeDataString keeps a name inside one path segment: "ice cream" becomes
            // "ice%20cream" and "a/b" becomes "a%2Fb".
            return GetWordDataByPathAsync($"words/{GetCode(language)}/{Uri.EscapeDataString(name)}");
        }

        public Task<WordData> GetRandomWordDataAsync(Language language)
        {
            return GetWordDataByPathAsync($"random/{GetCode(language)}");
        }

        public Task<WordData> GetWordByIndexAsync(string setName, int index, Language language)
        {
            return GetWordDataByPathAsync($"sets/{GetCode(language)}/{Uri.EscapeDataString(setName)}/{index}");
        }

        private static string GetCode(Language language) => GlobalDefs.LanguagesDirectory.LanguageCodes[language];

        /// <summary>
        /// Null when the API has no such word; any other failure throws.
        /// </summary>
        private async Task<WordData> GetWordDataByPathAsync(string path)
        {
            // ConfigureAwait(false) lets the continuation run without the caller's synchronization
            // context, and the using statement disposes the response on every path.
            using var response = await _client.GetAsync(path).ConfigureAwait(false);
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }

            response.EnsureSuccessStatusCode();
            var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // Newtonsoft matches JSON names to properties without regard to case, fields absent
            // from the body stay null, and a body of "null" gives null.
            return JsonConvert.DeserializeObject<WordData>(json);
        }
    }
}
