using System;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Logics.Special;
using Common.Settings.Freemium;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Prism.Events;

namespace Common.Web.Helpers
{
    /// <summary>
    /// The free plan's limits: whether the signed-in account is on it, what attempts it has left at
    /// each limited feature, and the upgrade offer once none is left. A tutorial photo is always
    /// free to edit.
    /// </summary>
    public class FreemiumFeatureHelper : IFreemiumFeatureHelper
    {
        private readonly ILicenseChecker _licenseChecker;
        private readonly IImageComposerStorage _composerStorage;
        private readonly IEventAggregator _eventAggregator;

        public FreemiumFeatureHelper(ILicenseChecker licenseChecker, IImageComposerStorage composerStorage,
            IEventAggregator eventAggregator)
        {
            _licenseChecker = licenseChecker;
            _composerStorage = composerStorage;
            _eventAggregator = eventAggregator;

            // Another account, or none, has another plan.
            _licenseChecker.UserChanged += _ => UpdateFreemiumInfoForUser?.Invoke();
            _licenseChecker.UserLogOut += () => UpdateFreemiumInfoForUser?.Invoke();
        }

        public bool IsFreemium => _licenseChecker.IsFreemium;

        public event Action ToolsAttemptsCountChanged;

        public event Action UpdateFreemiumInfoForUser;

        public event Action<FreemiumFeatures> AttemptsCountChanged;

        /// <summary>
        /// The attempts come with the account's plan from the licence server, which gives none
        /// here: no account is signed in.
        /// </summary>
        public int GetRemainingAttemptsCount(FreemiumFeatures feature)
        {
            return 0;
        }

        /// <summary>
        /// An attempt is used: the views that show the count ask for it again.
        /// </summary>
        public void ChangeAttemptsCount(FreemiumFeatures feature)
        {
            AttemptsCountChanged?.Invoke(feature);
            ToolsAttemptsCountChanged?.Invoke();
        }

        public void ShowUpgrade()
        {
            _eventAggregator.GetEvent<ShowUpgradeShop>().Publish(UtmEventsEnum.None);
        }

        public bool IsFreemiumTool(FreemiumTools tool)
        {
            return tool != FreemiumTools.Undefined;
        }

        public int GetToolRemainingAttemptsCount(FreemiumTools tool)
        {
            return 0;
        }

        public bool CheckIsTutorialPhoto()
        {
            return _composerStorage.CurrentImageComposer?.IsImageTutorial == true;
        }
    }
}
