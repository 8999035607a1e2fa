/*
 * Holds the links shared by the URL classes derived from it: statistics endpoints, direct site and
 * cross-product links, and the auth and legal links of IOnlineUrlsBase. Only RegistrationURL,
 * CheckURL and TrialURL are virtual. They are therefore the only base links a subclass can
 * redirect, as Luminar3ChineseOnlineUrls does.
 */
using Common.Infrastructure.Interfaces;

namespace Common.Infrastructure.Consts
{
    public class OnlineUrlsBase : IOnlineUrlsBase
    {
        #region Statistics Urls

        /// <summary>
        /// All four statistics endpoints sit under one API host, split into events, hardware, trial
        /// start and activation.
        /// </summary>
        public string StatisticEvents => "https://stats-api.vendor.example/app/events";

        public string StatisticOnHardware => "https://stats-api.vendor.example/app/hardware";

        public string StatisticOnFirstTrial => "https://stats-api.vendor.example/app/trial/start";

        public string StatisticOnActivation => "https://stats-api.vendor.example/app/trial/activate";

        #endregion

        #region Direct Urls

        public string EvderiaCom => "https://www.vendor.example/";

        /// <summary>
        /// Each cross-product load-image link uses c_url index 3 on its product's short path.
        /// </summary>
        public string LoadImageLuminarInAurora => "http://links.vendor.example/BJ?c_url=3";

        public string LoadImageAuroraInLuminar => "http://links.vendor.example/Da?c_url=3";

        public string LoadImageSeldazaInLuminar => "http://links.vendor.example/Cr?c_url=3";

        public string FavoritesInfoUrl => "https://www.vendor.example/favorites";

        #endregion

        #region Implementation of IOnlineUrlsBase

        public virtual string RegistrationURL => "https://auth.vendor.example/registration";

        public virtual string CheckURL => "https://auth.vendor.example/check_mac_via_application";

        public virtual string TrialURL => "https://auth.vendor.example/trial_mac";

        public string MenuHelpReferEarn => "http://links.vendor.example/Di?c_url=5";

        public string MenuHelpContactEvderia => "http://links.vendor.example/Dk?c_url=5";

        public string TermsOfUse => "https://www.vendor.example/terms-of-use";

        public string PrivacyPolicy => "https://www.vendor.example/privacy-policy";

        #endregion
    }
}
