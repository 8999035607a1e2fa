/*
 * Supplies one product's link set on top of the shared statistics, auth and direct links from
 * OnlineUrlsBase. Only the update, buy, trial, activation and purchase members are virtual, so
 * variants such as AuroraExpressOnlineUrls and AuroraNorlaRioOnlineUrls replace just those. The
 * plugin, upgrade, preset, tutorial, account and help links are non-virtual and stay fixed for
 * every subclass.
 */
using Common.Infrastructure.Interfaces;

namespace Common.Infrastructure.Consts
{
    public class AuroraOnlineUrls : OnlineUrlsBase, IOnlineUrls
    {
        #region Constructors

        public AuroraOnlineUrls()
        {
        }

        #endregion

        #region Implementation of IOnlineUrls

        /// <summary>
        /// AuroraExpressOnlineUrls overrides this and UpdateInstaller as a pair.
        /// </summary>
        public virtual string UpdateServer => "http://aurorahdr2019win.update.vendor.example";

        public virtual string UpdateInstaller => "Aurora_Setup.exe";

        public virtual string Buy => "http://links.vendor.example/CM";

        /// <summary>
        /// The buy, trial and activation links share one short path and differ only in their c_url
        /// index: none, 1 and 2. The load-image, account and help groups follow the same pattern.
        /// </summary>
        public virtual string OnFirstTrial => "http://links.vendor.example/CM?c_url=1";

        public virtual string OnActivated => "http://links.vendor.example/CM?c_url=2";

        /// <summary>
        /// Unlike the other links, Purchase ends in an open uid= parameter.
        /// </summary>
        public virtual string Purchase => "https://www.vendor.example/splash/buy/aurora-hdr-2019-windows-in-app-bundle?uid=";

        public string BuyFromPlugin => "http://links.vendor.example/Cf";

        public string Upgrade => "https://aurorahdr.example/upgrade";

        public string GetMorePresets => "http://links.vendor.example/CK";

        public string GetLutFiles => "http://links.vendor.example/D7";

        public string LoadImageTutorial => "http://links.vendor.example/CH";

        public string LoadImageUserGuide => "http://links.vendor.example/CH?c_url=1";

        public string LoadImageMorePresets => "http://links.vendor.example/CH?c_url=2";

        public string MenuAccountLogIn => "http://links.vendor.example/BW";

        public string MenuAccountQuickAccess => "http://links.vendor.example/CQ?c_url=1";

        public string MenuAccountMySoftware => "http://links.vendor.example/CQ?c_url=2";

        public string MenuAccountPhotoContests => "http://links.vendor.example/CQ?c_url=3";

        public string MenuAccountExclusiveVideos => "http://links.vendor.example/CQ?c_url=4";

        public string MenuAccountContactEvderia => "http://links.vendor.example/CQ?c_url=5";

        public string MenuHelpUserGuide => "http://links.vendor.example/CN";

        public string MenuHelpVideoTutorials => "http://links.vendor.example/CN?c_url=1";

        public string MenuHelpEvderiaBlog => "http://links.vendor.example/CN?c_url=2";

        #endregion
    }
}
