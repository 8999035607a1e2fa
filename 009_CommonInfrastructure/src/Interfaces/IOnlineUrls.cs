namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// Full URL set; the Minimal and Base URLs come in through inheritance.
    /// </summary>
    public interface IOnlineUrls : IOnlineUrlsMinimal, IOnlineUrlsBase
    {
        #region

        string Buy { get; }

        /// <summary>
        /// The page that tells how the favourite tools work.
        /// </summary>
        string FavoritesInfoUrl { get; }

        string GetLutFiles { get; }

        string GetMorePresets { get; }

        /// <summary>
        /// The shop page of presets, where the presets panel's "get more" goes.
        /// </summary>
        string BuyTemplates => GetMorePresets;

        string LoadImageMorePresets { get; }

        string LoadImageTutorial { get; }

        string LoadImageUserGuide { get; }

        string MenuAccountContactEvderia { get; }

        string MenuAccountExclusiveVideos { get; }

        string MenuAccountLogIn { get; }

        string MenuAccountMySoftware { get; }

        /// <summary>
        /// The URL sets of earlier versions have no settings page of their own: the account's quick
        /// access page stands for it.
        /// </summary>
        string MenuAccountMySettings => MenuAccountQuickAccess;

        string MenuAccountPhotoContests { get; }

        string MenuAccountQuickAccess { get; }

        string MenuHelpEvderiaBlog { get; }

        string MenuHelpUserGuide { get; }

        string MenuHelpVideoTutorials { get; }

        string OnActivated { get; }

        string OnFirstTrial { get; }

        string Purchase { get; }

        string UpdateInstaller { get; }

        string UpdateServer { get; }

        string Upgrade { get; }

        /// <summary>
        /// The account menu's pages under the names the account settings use, and the mobile app's page.
        /// </summary>
        string MySoftware => MenuAccountMySoftware;
        string ProfileSettings => MenuAccountMySettings;
        string GetLuminarOnMobile => "http://links.vendor.example/mobile";

        /// <summary>
        /// Where the guided tutorials' photos are downloaded from (the asset id is appended): the
        /// tutorials' server is not here, so this machine serves them.
        /// </summary>
        string GuidedTutorialResourcesCdnUrl => "http://localhost:8080/guided-tutorials/";

        /// <summary>
        /// The page that tells about the AI assistant.
        /// </summary>
        string AiAssistantInfoUrl => "https://www.vendor.example/ai-assistant";

        /// <summary>
        /// The account site's pages shown inside the program (the overdue subscription, the creative
        /// library, the learning area, the membership) and the CN distributor's free trial: no file gives their
        /// addresses and their servers are not here, so they point at this machine.
        /// </summary>
        string ExistOverdueSubscription => "http://localhost:8080/account/subscription-overdue";
        string CreativeLibrary => "http://localhost:8080/creative-library/";
        string Education => "http://localhost:8080/education/";
        string Membership => "http://localhost:8080/membership/";
        string PrintingModuleURL => "http://localhost:8080/printing/";
        string CNDistributorBramelinFreeTrialURL => "http://localhost:8080/cn-free-trial/";

        /// <summary>
        /// The referral programme's page is the help menu's refer-and-earn page.
        /// </summary>
        string ReferralUrl => MenuHelpReferEarn;

        #endregion
    }


    /// <summary>
    /// Smallest URL set, inherited by every other URL contract.
    /// </summary>
    public interface IOnlineUrlsBase
    {
        #region

        string LoadImageAuroraInLuminar { get; }

        string LoadImageLuminarInAurora { get; }

        string LoadImageSeldazaInLuminar { get; }

        string EvderiaCom { get; }

        string StatisticEvents { get; }

        string StatisticOnActivation { get; }

        string StatisticOnFirstTrial { get; }

        string StatisticOnHardware { get; }

        #endregion


        /// <summary>
        /// These sit outside the region but are still inherited by every derived URL contract.
        /// </summary>
        string RegistrationURL { get; }
        string CheckURL { get; }
        string TrialURL { get; }

        string MenuHelpReferEarn { get; }
        string MenuHelpContactEvderia { get; }

        string TermsOfUse { get; }
        string PrivacyPolicy { get; }
    }


    /// <summary>
    /// Restating IOnlineUrlsMinimal and IOnlineUrlsBase is redundant, since IOnlineUrls already
    /// inherits them; it does not change the members.
    /// </summary>
    public interface IOnlineUrlsCanUpgradeFromExpress : IOnlineUrls, IOnlineUrlsMinimal, IOnlineUrlsBase
    {
        string UpgradeFromExpress { get; }
    }


    /// <summary>
    /// Adds only the purchase link used from plugins to the base set.
    /// </summary>
    public interface IOnlineUrlsMinimal : IOnlineUrlsBase
    {
        #region

        string BuyFromPlugin { get; }

        #endregion
    }
}
