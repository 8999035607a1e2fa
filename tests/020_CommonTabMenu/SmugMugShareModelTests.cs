/*
 * Exercises the SmugMug share model while no user is signed in, driving it only through the
 * callback properties it is given and checking which of them fire. The tests cover three cases:
 * sharing starts the OAuth sign-in instead of showing the upload form, a refused sign-in and a
 * failed upload are each reported, and logging out starts over.
 */
using System.Threading.Tasks;
using Common.TabMenu.DataModels;
using Common.TabMenu.Models;
using DotNetOpenAuth.Messaging;
using SmugMug.NET;
using Xunit;

namespace Tests.TabMenu
{
    /// <summary>
    /// The SmugMug share while signed out: the sign-in page, a declined sign-in, an upload that fails.
    /// </summary>
    public class SmugMugShareModelTests
    {
        [Fact]
        public async Task ShareImage_SignedOut_StartsTheSignInThatReturnsToTheCallbackTheDialogCatches()
        {
            var model = new SmugMugShareModel();
            string authUrl = null;
            var uploadFormShown = false;
            model.StartAuth = url => authUrl = url;
            model.ShowImageUploadForm = _ => uploadFormShown = true;

            await model.ShareImageAsync(null, null);

            // The callback address may be URL-encoded inside the sign-in URL, so the URL is
            // unescaped before the search.
            Assert.Contains("OAuthCallback", System.Uri.UnescapeDataString(authUrl));
            Assert.False(uploadFormShown);
        }

        [Fact]
        public async Task SignInAndUpload_ReportFailures_WhereTheDialogExpectsThem()
        {
            var model = new SmugMugShareModel();
            string result = null;
            model.UploadFinished = text => result = text;

            // An oauth_problem parameter in the callback URL surfaces as DotNetOpenAuth's
            // ProtocolException instead of a result.
            await Assert.ThrowsAsync<ProtocolException>(() => model.ProcessAuthResponseAsync("http://localhost/OAuthCallback?oauth_problem=user_refused"));
            // With no session the upload fails, and that failure comes back as text through
            // UploadFinished rather than as an exception.
            await model.UploadImageAsync(new SmugMugUploadParameters { SmugMugAlbum = new SmugMugAlbum(new Album { Name = "Trips" }) });

            Assert.Equal("The image could not be uploaded to SmugMug.", result);
        }

        [Fact]
        public void LogOut_ForgetsTheUserAndShowsTheSignInAgain()
        {
            var model = new SmugMugShareModel();
            string userName = "someone";
            string authUrl = null;
            model.AuthComplete = name => userName = name;
            model.StartAuth = url => authUrl = url;

            // Logging out calls AuthComplete with null to clear the user and immediately hands a
            // new sign-in URL to StartAuth.
            model.LogOut();

            Assert.Null(userName);
            Assert.NotNull(authUrl);
        }
    }
}
