// Stand-in for the client of the maker's account web service (Common.Web.Helpers.EvderiaAPIHelper),
// whose server is not to be had here: it knows no user, offers no survey, score or marketplace arrivals, and survey interactions and votes are written to
// the log instead of being sent.
using System.Threading.Tasks;
using Common.Infrastructure.Logics.Loggers;
using Common.Web.DataModels;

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
    }
}
