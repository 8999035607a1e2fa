using System;
using System.Threading.Tasks;
using Common.Web.Interfaces;
using Common.Web.Licensing;

namespace Common.Web.Helpers
{
    /// <summary>
    /// Keeps the token of the account that the licence client has signed in, until it is refreshed
    /// or another account signs in; with no account signed in there is none.
    /// </summary>
    public class TokenProvider : IWebViewTokenProvider
    {
        private readonly ILicenseChecker _licenseChecker;
        private string _token;

        public TokenProvider(ILicenseChecker licenseChecker)
        {
            _licenseChecker = licenseChecker;
            _licenseChecker.UserChanged += _ => _token = null;
        }

        public Task<string> GetTokenAsync()
        {
            return Task.FromResult(_token ??= _licenseChecker.GetUserToken());
        }

        /// <summary>
        /// Reads the token anew from the licence client, which keeps it current with the account's server.
        /// </summary>
        public Task ForceRefreshAsync()
        {
            _token = _licenseChecker.GetUserToken();
            return Task.CompletedTask;
        }

        public async Task<string> RefreshTokenAsync()
        {
            await ForceRefreshAsync();
            return _token;
        }

        /// <summary>
        /// The page's address with the token as its query's last parameter.
        /// </summary>
        public string GetPersonalizedUrl(string url, string token)
        {
            var separator = url.Contains('?') ? "&" : "?";
            return url + separator + "token=" + Uri.EscapeDataString(token);
        }
    }
}
