/*
 * Gives a product variant its own auth host and link set by overriding members of
 * Luminar3OnlineUrls. Any member not overridden here comes from that base unchanged.
 */
namespace Common.Infrastructure.Consts
{
    public class Luminar3ChineseOnlineUrls : Luminar3OnlineUrls
    {
        #region Overrides

        /// <summary>
        /// These three auth endpoints are virtual in OnlineUrlsBase. Overriding them moves
        /// registration, check and trial to a separate host while keeping the same paths.
        /// </summary>
        public override string RegistrationURL => "https://auth-cn.vendor.example/registration";

        public override string CheckURL => "https://auth-cn.vendor.example/check_mac_via_application";

        public override string TrialURL => "https://auth-cn.vendor.example/trial_mac";
        /// <summary>
        /// From the load-image group, only the tutorial is replaced; it reuses the help links'
        /// short path with c_url index 3.
        /// </summary>
        public override string LoadImageTutorial => "http://links.vendor.example/DZ?c_url=3";
        public override string Buy => "http://links.vendor.example/DX";

        public override string OnFirstTrial => "http://links.vendor.example/DX?c_url=1";

        public override string OnActivated => "http://links.vendor.example/DX?c_url=2";

        /// <summary>
        /// This purchase link carries no uid= parameter.
        /// </summary>
        public override string Purchase => "https://www.vendor.example/splash/buy/luminar-3-china-in-app-mac";

        public override string GetMorePresets => "http://links.vendor.example/DV";

        public override string GetLutFiles => "http://links.vendor.example/E7";

        /// <summary>
        /// The log-in link takes the bare account path, and the other account links add c_url
        /// indexes 1 to 5.
        /// </summary>
        public override string MenuAccountLogIn => "http://links.vendor.example/E1";

        public override string MenuAccountQuickAccess => "http://links.vendor.example/E1?c_url=1";

        public override string MenuAccountMySoftware => "http://links.vendor.example/E1?c_url=2";

        public override string MenuAccountPhotoContests => "http://links.vendor.example/E1?c_url=3";

        public override string MenuAccountExclusiveVideos => "http://links.vendor.example/E1?c_url=4";

        public override string MenuAccountContactEvderia => "http://links.vendor.example/E1?c_url=5";

        /// <summary>
        /// The help links follow the same scheme: the user guide takes the bare path, and the
        /// videos and blog links take indexes 1 and 2.
        /// </summary>
        public override string MenuHelpUserGuide => "http://links.vendor.example/DZ";

        public override string MenuHelpVideoTutorials => "http://links.vendor.example/DZ?c_url=1";

        public override string MenuHelpEvderiaBlog => "http://links.vendor.example/DZ?c_url=2";

        #endregion
    }
}
