// Stand-in for the licence client's user record (Common.Web.DataModels.UserData). The licence server
// is not to be had here, so no record is ever stored or loaded (see SettingsHelper.LoadUserData).
using Common.Infrastructure.Enums;

namespace Common.Web.DataModels
{
    public class UserData
    {
        public string ActivationCode { get; set; }

        public LicenseTypeEnum LicenseType { get; set; }

        public bool IsValid() => !string.IsNullOrEmpty(ActivationCode) || LicenseType != LicenseTypeEnum.Unknown;

        // No activation code is valid without the licence server that issues them.
        public bool IsActivationCodeValid() => false;
    }
}
