/*
 * Gets the current survey banner and sends a user's interaction with a survey identified by id.
 */
using Common.Web.DataModels;
using System.Threading.Tasks;

namespace Luminar.DAM.Core.Interfaces
{
    public interface ISurveyService
    {
        Task<SurveyBannerData> GetCurrentSurveyAsync();
        Task SendInteractionAsync(string surveyId, string interaction);
    }
}
