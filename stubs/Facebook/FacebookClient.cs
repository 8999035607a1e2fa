// Stand-in for the Facebook client library (not served by any registry here): builds the sign-in and
// sign-out addresses of the web dialog, reads the dialog's answer from its redirect address, and asks
// the Graph API for the user's name and to post a photo.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;

namespace Facebook
{
    public class FacebookClient
    {
        private const string DialogUrl = "https://www.facebook.com/dialog/oauth";
        private const string LogoutUrl = "https://www.facebook.com/logout.php";
        private const string GraphUrl = "https://graph.facebook.com/";

        private readonly string _accessToken;

        public FacebookClient()
        {
        }

        public FacebookClient(string accessToken)
        {
            _accessToken = accessToken;
        }

        public Uri GetLoginUrl(string appId, string redirectUri, string scope)
        {
            return new Uri(DialogUrl + "?client_id=" + Uri.EscapeDataString(appId) + "&redirect_uri=" + Uri.EscapeDataString(redirectUri) +
                           "&response_type=token&display=popup&scope=" + Uri.EscapeDataString(scope));
        }

        public Uri GetLogoutUrl(string next)
        {
            return new Uri(LogoutUrl + "?next=" + Uri.EscapeDataString(next) + "&access_token=" + Uri.EscapeDataString(_accessToken ?? ""));
        }

        /// <summary>
        /// Only an address on the redirect page is an answer of the dialog: the token comes in the
        /// fragment, an error in the query or the fragment.
        /// </summary>
        public bool TryParseOAuthCallbackUrl(Uri url, string redirectUri, out FacebookOAuthResult result)
        {
            result = null;
            if (url == null || !url.GetLeftPart(UriPartial.Path).Equals(redirectUri, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            var values = ParseParameters(url.Query).Concat(ParseParameters(url.Fragment))
                .GroupBy(pair => pair.Key).ToDictionary(group => group.Key, group => group.First().Value);
            if (!values.ContainsKey("access_token") && !values.ContainsKey("error"))
            {
                return false;
            }

            values.TryGetValue("access_token", out var accessToken);
            values.TryGetValue("error", out var error);
            values.TryGetValue("error_description", out var errorDescription);
            result = new FacebookOAuthResult { AccessToken = accessToken, Error = error, ErrorDescription = errorDescription };
            return true;
        }

        public string GetUserName()
        {
            using (var httpClient = new HttpClient())
            {
                var response = httpClient.Send(new HttpRequestMessage(HttpMethod.Get, GraphUrl + "me?fields=name&access_token=" + Uri.EscapeDataString(_accessToken)));
                response.EnsureSuccessStatusCode();
                using (var document = JsonDocument.Parse(response.Content.ReadAsStream()))
                {
                    return document.RootElement.GetProperty("name").GetString();
                }
            }
        }

        /// <summary>
        /// Posts the photo with its caption to the user's photos; throws HttpRequestException when the
        /// Graph API refuses.
        /// </summary>
        public void PostPhoto(string message, byte[] photo, string fileName)
        {
            using (var httpClient = new HttpClient())
            using (var content = new MultipartFormDataContent())
            {
                content.Add(new StringContent(_accessToken), "access_token");
                content.Add(new StringContent(message ?? ""), "message");
                content.Add(new ByteArrayContent(photo), "source", fileName);
                var response = httpClient.Send(new HttpRequestMessage(HttpMethod.Post, GraphUrl + "me/photos") { Content = content });
                response.EnsureSuccessStatusCode();
            }
        }

        private static IEnumerable<KeyValuePair<string, string>> ParseParameters(string part)
        {
            return part.TrimStart('?', '#').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .Select(pair => new KeyValuePair<string, string>(Uri.UnescapeDataString(pair[0]),
                    pair.Length == 2 ? Uri.UnescapeDataString(pair[1].Replace('+', ' ')) : ""));
        }
    }
}
