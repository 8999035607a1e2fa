/*
 * Tests FacebookShareModel's reading of the sign-in redirect and its keeping of the access token
 * from one model instance to the next. The constructor points XDG_DATA_HOME at a fresh temp folder
 * so the stored token is expected to land there, and Dispose restores the variable and deletes the
 * folder. The AppData collection keeps these tests from running in parallel with others that
 * change the same variable.
 */
using System;
using System.IO;
using Common.TabMenu.Models;
using Xunit;

namespace Tests.TabMenu
{
    /// <summary>
    /// The Facebook sign-in as the share view reads it from the browser, and the token kept for the
    /// next share, in a data folder under a temp folder.
    /// </summary>
    [Collection("AppData")]
    public class FacebookShareModelTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "facebook-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Saved before the constructor changes it, so Dispose can put back the former value;
        /// putting back null removes the variable.
        /// </summary>
        private readonly string _oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public FacebookShareModelTests()
        {
            Directory.CreateDirectory(_root);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _root);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _oldDataHome);
            Directory.Delete(_root, true);
        }

        [Fact]
        public void SignIn_TheTokenOfTheRedirectIsKeptForTheNextShare()
        {
            var model = new FacebookShareModel();
            Assert.Null(model.LoadAccessToken());

            // The token is read from the URL fragment after the #, with expires_in beside it.
            var result = model.ParseOAuthResult(new Uri("https://www.facebook.com/connect/login_success.html#access_token=abc123&expires_in=3600"));
            Assert.True(result.IsSuccess);
            Assert.Equal("abc123", model.GetAccessToken(result));

            // A brand-new model loads abc123, so GetAccessToken is expected to have saved the
            // token as well as returned it.
            Assert.Equal("abc123", new FacebookShareModel().LoadAccessToken());
        }

        [Fact]
        public void ParseOAuthResult_IgnoresOtherPages_AndReportsADeclinedSignIn()
        {
            var model = new FacebookShareModel();

            // A page that is not the login_success redirect gives null instead of a result.
            Assert.Null(model.ParseOAuthResult(new Uri("https://www.facebook.com/login.php?skip_api_login=1")));
            var declined = model.ParseOAuthResult(new Uri(
                "https://www.facebook.com/connect/login_success.html?error=access_denied&error_description=Permissions+error"));

            Assert.False(declined.IsSuccess);
            Assert.Equal("access_denied", declined.Error);
            // Query values are decoded, so the plus in Permissions+error becomes a space.
            Assert.Equal("Permissions error", declined.ErrorDescription);
        }
    }
}
