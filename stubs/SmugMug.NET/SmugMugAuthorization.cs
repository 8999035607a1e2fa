// Plain stand-in for the OAuth sign-in of SmugMug.NET (a sign-in service is not rebuilt): it builds
// the address of the sign-in page and takes the verifier of the callback as the access token, with no
// token exchange with the server.
using System;
using System.Linq;
using DotNetOpenAuth.Messaging;

namespace SmugMug.NET
{
    public class SmugMugAuthorization
    {
        private const string AuthorizeUrl = "https://api.smugmug.com/services/oauth/1.0a/authorize";

        public string GetAuthorizationUrl(string callbackUrl)
        {
            return AuthorizeUrl + "?Access=Full&Permissions=Add&oauth_callback=" + Uri.EscapeDataString(callbackUrl);
        }

        /// <summary>
        /// Throws ProtocolException when the callback carries no verifier (the user declined, or the
        /// address is no OAuth callback).
        /// </summary>
        public string GetAccessToken(string callbackUrl)
        {
            var query = new Uri(callbackUrl).Query.TrimStart('?');
            var verifier = query.Split('&')
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .Where(pair => pair.Length == 2 && pair[0] == "oauth_verifier")
                .Select(pair => Uri.UnescapeDataString(pair[1]))
                .FirstOrDefault();
            if (string.IsNullOrEmpty(verifier))
            {
                throw new ProtocolException("The OAuth callback carries no verifier.");
            }

            return verifier;
        }
    }
}
