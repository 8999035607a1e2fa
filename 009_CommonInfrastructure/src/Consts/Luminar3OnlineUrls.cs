/*
 * Supplies fixed addresses for updates, purchase and the account and help menus as read-only
 * properties, each returning a constant string. Most members are virtual, so a subclass changes
 * one address by overriding it alone. Entries that share a base link differ only by a c_url query
 * number.
 */
using Common.Infrastructure.Interfaces;

namespace Common.Infrastructure.Consts
{
    /// <summary>
    /// Default Luminar 3 URL set. Regional and edition sets (Luminar3ChineseOnlineUrls,
    /// LuminarExpressOnlineUrls) replace the virtual members.
    /// </summary>
    public class Luminar3OnlineUrls : OnlineUrlsBase, IOnlineUrls
    {
        #region Implementation of IOnlineUrls

        public virtual string UpdateServer => "https://luminar2018.updates.vendor.example";

        /// <summary>
        /// A bare file name, not an address.
        /// </summary>
        public virtual string UpdateInstaller => "Luminar_Setup.exe";

        public virtual string Buy => "http://links.vendor.example/Cu";

        public virtual string OnFirstTrial => "http://links.vendor.example/Cu?c_url=1";

        public virtual string OnActivated => "http://links.vendor.example/Cu?c_url=2";

        /// <summary>
        /// Ends with an empty uid parameter, so any value appended to this string becomes the uid.
        /// </summary>
        public virtual string Purchase => "https://www.vendor.example/splash/buy/luminar-3-windows-in-app?uid=";

        /// <summary>
        /// Not virtual, unlike most members, so every subclass returns the same BuyFromPlugin and
        /// Upgrade addresses.
        /// </summary>
        public string BuyFromPlugin => "http://links.vendor.example/Cv";

        public string Upgrade => "https://luminar.example/upgrade";

        public virtual string GetMorePresets => "http://links.vendor.example/Cw";

        public virtual string GetLutFiles => "http://links.vendor.example/Cx";

        /// <summary>
        /// The three LoadImage entries share one link and differ by c_url: none, 1 and 2.
        /// </summary>
        public virtual string LoadImageTutorial => "http://links.vendor.example/Cy";

        public virtual string LoadImageUserGuide => "http://links.vendor.example/Cy?c_url=1";

        public virtual string LoadImageMorePresets => "http://links.vendor.example/Cy?c_url=2";

        public virtual string MenuAccountLogIn => "http://links.vendor.example/Cz";

        public virtual string MenuAccountQuickAccess => "http://links.vendor.example/Cz?c_url=1";

        public virtual string MenuAccountMySoftware => "http://links.vendor.example/Cz?c_url=2";

        public virtual string MenuAccountPhotoContests => "http://links.vendor.example/Cz?c_url=3";

        public virtual string MenuAccountExclusiveVideos => "http://links.vendor.example/Cz?c_url=4";

        public virtual string MenuAccountContactEvderia => "http://links.vendor.example/Cz?c_url=5";

        public virtual string MenuHelpUserGuide => "http://links.vendor.example/D0";

        public virtual string MenuHelpVideoTutorials => "http://links.vendor.example/D0?c_url=1";

        public virtual string MenuHelpEvderiaBlog => "http://links.vendor.example/D0?c_url=2";

        #endregion
    }
}
