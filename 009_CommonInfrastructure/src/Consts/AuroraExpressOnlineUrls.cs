/*
 * Overrides only the update server and installer name of its base, and adds the upgrade link that
 * IOnlineUrlsCanUpgradeFromExpress requires; every other link is inherited.
 */
using Common.Infrastructure.Interfaces;

namespace Common.Infrastructure.Consts
{
    public class AuroraExpressOnlineUrls : AuroraOnlineUrls, IOnlineUrlsCanUpgradeFromExpress
    {
        #region Constructors

        public AuroraExpressOnlineUrls()
        {
        }

        #endregion

        #region Implementation of IOnlineUrls

        public override string UpdateServer => "https://aurorahdr2018express.updates.vendor.example";
        public override string UpdateInstaller => "Aurora_Express_Setup.exe";

        public string UpgradeFromExpress => "http://links.vendor.example/CV";

        #endregion
    }
}
