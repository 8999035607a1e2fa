/*
 * Fetches the current survey banner and reports a user's interaction with a survey through the API
 * helper. Both calls read the user token from the license checker at call time, so a change of
 * user takes effect on the next call. Interactions also send the launch number from the settings.
 */
using System.Threading.Tasks;
using Common.Web.DataModels;
using Common.Web.Helpers;
using Common.Web.Licensing;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Settings;

namespace Luminar.DAM.Core.Services;

public class SurveyService : ISurveyService
{
    private readonly EvderiaAPIHelper _apiHelper;
    private readonly ILicenseChecker _licenseChecker;
    private readonly IDAMSettings _settings;

    public SurveyService(EvderiaAPIHelper apiHelper, ILicenseChecker licenseChecker, IDAMSettings settings)
    {
        _apiHelper = apiHelper;
        _licenseChecker = licenseChecker;
        _settings = settings;
    }

    public async Task<SurveyBannerData?> GetCurrentSurveyAsync()
    {
        var userToken = _licenseChecker.GetUserToken();
        return await _apiHelper.GetSurveyBannerAsync(userToken);
    }

    public async Task SendInteractionAsync(string surveyId, string interaction)
    {
        var userToken = _licenseChecker.GetUserToken();

        await _apiHelper.SendSurveyInteractionAsync(surveyId, interaction, userToken, _settings.LaunchNumber);
    }
}
