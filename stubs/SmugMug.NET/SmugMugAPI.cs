// Stand-in for SmugMug.NET (not served by any registry here): the calls the share dialog makes to
// SmugMug's web API (v2), sent with the access token of the sign-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;

namespace SmugMug.NET
{
    public class SmugMugAPI
    {
        private const string ApiUrl = "https://api.smugmug.com";
        private const string UploadUrl = "https://upload.smugmug.com/";

        private readonly HttpClient _httpClient;

        public SmugMugAPI(string accessToken)
        {
            _httpClient = new HttpClient();
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// The nick name of the signed-in user, which also names the user in the album list.
        /// </summary>
        public async Task<string> GetAuthenticatedUserNameAsync()
        {
            using (var document = await GetJsonAsync("/api/v2!authuser"))
            {
                return document.RootElement.GetProperty("Response").GetProperty("User").GetProperty("NickName").GetString();
            }
        }

        public async Task<List<Album>> GetAlbumsAsync(string userNickName)
        {
            using (var document = await GetJsonAsync("/api/v2/user/" + Uri.EscapeDataString(userNickName) + "!albums"))
            {
                if (!document.RootElement.GetProperty("Response").TryGetProperty("Album", out var albums))
                {
                    return new List<Album>();
                }

                return albums.EnumerateArray().Select(album => new Album
                {
                    Name = album.GetProperty("Name").GetString(),
                    AlbumKey = album.GetProperty("AlbumKey").GetString(),
                    Uri = album.GetProperty("Uri").GetString(),
                }).ToList();
            }
        }

        /// <summary>
        /// Sends the file's bytes to the album; throws HttpRequestException when the server refuses.
        /// </summary>
        public async Task UploadImageAsync(string filePath, Album album, string title, string caption, string keywords)
        {
            var content = new ByteArrayContent(File.ReadAllBytes(filePath));
            var request = new HttpRequestMessage(HttpMethod.Post, UploadUrl) { Content = content };
            request.Headers.Add("X-Smug-AlbumUri", album.Uri);
            request.Headers.Add("X-Smug-FileName", Path.GetFileName(filePath));
            request.Headers.Add("X-Smug-ResponseType", "JSON");
            request.Headers.Add("X-Smug-Version", "v2");
            AddHeaderIfSet(request, "X-Smug-Title", title);
            AddHeaderIfSet(request, "X-Smug-Caption", caption);
            AddHeaderIfSet(request, "X-Smug-Keywords", keywords);

            var response = await _httpClient.SendAsync(request);
            response.EnsureSuccessStatusCode();
        }

        private static void AddHeaderIfSet(HttpRequestMessage request, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                request.Headers.Add(name, value);
            }
        }

        private async Task<JsonDocument> GetJsonAsync(string path)
        {
            var response = await _httpClient.GetAsync(ApiUrl + path);
            response.EnsureSuccessStatusCode();
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync());
        }
    }
}
