// Stand-in for the client of the maker's account web service (Common.Web.Helpers.EvderiaAPIHelper),
// whose server is not to be had here: it knows no user, offers no survey, score or marketplace arrivals, and survey interactions and votes are written to
// the log instead of being sent. Its account pages (sign-in, activation, password, licences, purchase) are
// addressed on this machine (AccountPagesUrl), where no such site runs.
using System;
using System.Threading.Tasks;
using Common.Infrastructure.Logics.Loggers;
using Common.Web.DataModels;
using Common.Web.DataModels.EvderiaAccount;
using Newtonsoft.Json;

namespace Common.Web.Helpers
{
    public class EvderiaAPIHelper
    {
        /// <summary>
        /// The survey the server offers the user; none here.
        /// </summary>
        public Task<SurveyBannerData> GetSurveyBannerAsync(string userToken)
        {
            return Task.FromResult<SurveyBannerData>(null);
        }

        /// <summary>
        /// The signed-in user's record for a sign-in token; the server knows no user here, so none.
        /// </summary>
        public Task<string> GetUserJson(string token)
        {
            return Task.FromResult<string>(null);
        }

        /// <summary>
        /// The address of the server's feedback page for the user; the server is not here, so none.
        /// </summary>
        public string GetFeedbackViewUrl(string userToken)
        {
            return null;
        }

        /// <summary>
        /// Whether the server asks for the user's score of the program; the server is not here, so no.
        /// </summary>
        public Task<bool> GetShowNps()
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// The marketplace's new arrivals (JSON) for the user; the server is not here, so none.
        /// </summary>
        public Task<string> GetMarketplaceArrivalsJson(string userToken)
        {
            return Task.FromResult<string>(null);
        }

        public Task SendVote(int rating)
        {
            Log.Info($"Score vote: {rating}");
            return Task.CompletedTask;
        }

        public Task SendSurveyInteractionAsync(string surveyId, string interaction, string userToken, int launchNumber)
        {
            Log.Info($"Survey {surveyId}: {interaction} (launch {launchNumber})");
            return Task.CompletedTask;
        }
    
        /// <summary>
        /// Where the account web site's pages are looked for: this machine.
        /// </summary>
        public const string AccountPagesUrl = "http://localhost:8080/account/";

        /// <summary>
        /// The web pages site's upload progress page (the number of photos, a new or an existing page)
        /// and a published page, on this machine like the account pages.
        /// </summary>
        public string GetUploadWebPageUrl(int imagesCount, bool isExistingSpace)
        {
            return $"{AccountPagesUrl}spaces/upload?count={imagesCount}&existing={(isExistingSpace ? "true" : "false")}";
        }

        public string GetWebPageUrl(string albumId)
        {
            return $"{AccountPagesUrl}spaces/{Uri.EscapeDataString(albumId ?? string.Empty)}";
        }

        public string GetAccountLoginUrl()
        {
            return AccountPagesUrl + "login";
        }

        public string GetActivationViewUrl(string userToken)
        {
            return WithToken(AccountPagesUrl + "activation", userToken);
        }

        public string GetChangePasswordUrl(string userToken)
        {
            return WithToken(AccountPagesUrl + "change-password", userToken);
        }

        public string GetLicensesListUrl(string socToken)
        {
            return WithToken(AccountPagesUrl + "licenses", socToken);
        }

        /// <summary>
        /// The account site's purchase page for the user (Buy).
        /// </summary>
        public string GetPurchaseUrl(string userToken)
        {
            return WithToken(AccountPagesUrl + "purchase", userToken);
        }

        /// <summary>
        /// A page that the overdue subscription page links to, with the user's token added.
        /// </summary>
        public string GetOverdueSubscriptionUrl(string url, string userToken)
        {
            return WithToken(url, userToken);
        }

        /// <summary>
        /// The size an account page asks for, from its JSON ({"width":..,"height":..}).
        /// </summary>
        public static CallbackSizeDataModel GetSizeDataModel(string json)
        {
            return JsonConvert.DeserializeObject<CallbackSizeDataModel>(json) ?? new CallbackSizeDataModel();
        }

        private static string WithToken(string url, string token)
        {
            if (string.IsNullOrEmpty(token))
                return url;

            var separator = url.Contains('?') ? "&" : "?";
            return url + separator + "token=" + Uri.EscapeDataString(token);
        }
    }
}
