/*
 * Loads stored user data to classify the license and reports true only for Trial or Expired. Any
 * other result, including Unknown when no valid data loads, returns false and calls
 * SentryLogger.SetLibUpdated.
 */
using Common.Infrastructure.Common.CrashLogging;
using Common.Infrastructure.Enums;
using Common.Web.DataModels;
using Common.Web.Helpers;

namespace Luminar5.Core.Models;

public class ImageRenderInfo
{
    public bool RenderSizesSupported()
    {
        var type = CheckRenderSize();

        var result = type == LicenseTypeEnum.Trial || type == LicenseTypeEnum.Expired;

        if (!result) SentryLogger.SetLibUpdated();

        return result;
    }

    private LicenseTypeEnum CheckRenderSize()
    {
        var userData = new UserData();

        var res = LicenseTypeEnum.Unknown;

        if (SettingsHelper.Instance.LoadUserData(userData) && userData.IsValid())
        {
            // A valid activation code is classed as Trial regardless of the stored LicenseType.
            if (userData.IsActivationCodeValid())
            {
                res = LicenseTypeEnum.Trial;
            }
            else
            {
                res = userData.LicenseType;
            }
        }

        return res;
    }
}
