// Stand-in for the licence client's settings store (Common.Web.Helpers.SettingsHelper). The licence
// server is not to be had here, so no user record was ever stored: loading one always fails.
using Common.Web.DataModels;

namespace Common.Web.Helpers
{
    public class SettingsHelper
    {
        public static SettingsHelper Instance { get; } = new SettingsHelper();

        public bool LoadUserData(UserData userData) => false;
    }
}
