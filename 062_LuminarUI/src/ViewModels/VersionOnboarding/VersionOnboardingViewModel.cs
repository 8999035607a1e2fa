/*
 * Runs the "what's new" onboarding for the application's current major.minor version. When the
 * license user changes, OnUserChanged re-subscribes to the show, hide and next events and rebuilds
 * the page list, keeping only pages whose version matches the app version. StartOnboarding then
 * shows the first page if the stored completed version parses and differs from the app version in
 * major or minor. Next and Back move through the pages, update the "N of M" text and trigger each
 * page's step. Close saves the current major.minor as completed and raises Closing.
 * StartOnboarding relies on OnUserChanged having run first, because that is where
 * _currentVersionPages is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;

using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Settings;
using Luminar.UI.Enums;
using Luminar5.EducationCenter.ViewModels;

using Prism.Commands;
using Prism.Events;

namespace Luminar.UI.ViewModels.VersionOnboarding
{
    /// <summary>
    /// Version onboarding view model
    /// </summary>
    public class VersionOnboardingViewModel : ObservableItem
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ILicenseChecker _licenseChecker;
        private readonly IApplicationInfo _applicationInfo;
        private bool _isPlayOnboardingAnimation;
        private readonly IVersionOnboardingExecutor _versionOnboardingExecutor;
        private readonly IExtensionsManager _extensionsManager;

        private readonly IInstrumentCollapser _instrumentCollapser;

        /// <summary>
        /// Zero-based index into _currentVersionPages. It runs from 0 to _maxPageNumber - 1.
        /// </summary>
        private int _currentPageNumber;
        private int _maxPageNumber;
        private bool _isInProgress;
        /// <summary>
        /// _pages holds every known page for all versions. _currentVersionPages is the subset for
        /// the running version, in the order they appear in _pages.
        /// </summary>
        private List<VersionOnboardingPage> _pages;
        private List<VersionOnboardingPage> _currentVersionPages;

        private DelegateCommand _nextCommand;
        private DelegateCommand _closeCommand;
        private DelegateCommand _backCommand;

        /// <summary>
        /// PageChanged is raised after CurrentPage changes and before that page's step is entered.
        /// Open is raised when onboarding starts. Closing is raised once when an active onboarding
        /// closes.
        /// </summary>
        public event Action PageChanged;
        public event Action Closing;
        public event Action Open;
        /// <summary>
        /// Set when StartOnboarding finds no Open handler, so a view created later can still start
        /// the onboarding it missed.
        /// </summary>
        public bool IsNeedFirstLaunch { get; set; }
        public bool IsInProgress
        {
            get => _isInProgress;
            set => SetProperty(ref _isInProgress, value);
        }
        public bool IsPlayOnboardingAnimation
        {
            get => _isPlayOnboardingAnimation;
            private set => SetProperty(ref _isPlayOnboardingAnimation, value);
        }

        private string _textNumber;
        private VersionOnboardingPage _currentPage;

        public VersionOnboardingPage CurrentPage
        {
            get => _currentPage;
            private set => SetProperty(ref _currentPage, value);
        }

        public string TextNumber
        {
            get => _textNumber;
            private set => SetProperty(ref _textNumber, value);
        }
        public DelegateCommand NextCommand => _nextCommand ?? (_nextCommand = new DelegateCommand(OnNextCommandExecute));
        public DelegateCommand BackCommand => _backCommand ?? (_backCommand = new DelegateCommand(OnBackCommandExecute));
        public DelegateCommand CloseCommand => _closeCommand ?? (_closeCommand = new DelegateCommand(OnCloseCommandExecute));

        public VersionOnboardingViewModel(
            IEventAggregator eventAggregator,
            ILicenseChecker licenseChecker,
            IApplicationInfo applicationInfo,
            IVersionOnboardingExecutor versionOnboardingExecutor,
            IExtensionsManager extensionsManager,
            IInstrumentCollapser instrumentCollapser)
        {
            _eventAggregator = eventAggregator;
            _licenseChecker = licenseChecker;
            _applicationInfo = applicationInfo;
            _versionOnboardingExecutor = versionOnboardingExecutor;
            _extensionsManager = extensionsManager;
            _instrumentCollapser = instrumentCollapser;
            // Event subscriptions and the page list are built on each user change, not in this
            // constructor.
            _licenseChecker.UserChanged += OnUserChanged;
        }

        /// <summary>
        /// Показ онбординга
        /// </summary>
        public void StartOnboarding()
        {
            // If the stored completed version does not parse, onboarding is skipped entirely.
            bool rightFormat = Version.TryParse(SettingsProvider.DAMSettings.VersionOnboardingCompleted, out Version result);
            if (!rightFormat) return;

            // Only major and minor are compared. A stored 1.23 with app 1.23.5 shows nothing. The
            // same stored value with app 1.24.2 goes on to the page check.
            if (result.Major != _applicationInfo.AppVersion.Major || result.Minor != _applicationInfo.AppVersion.Minor)
            {
                #region Check Support Version

                // Onboarding starts only if at least one page matches the app's major.minor.
                var isExistVersion = _currentVersionPages.Any(x => x.Version.Major == _applicationInfo.AppVersion.Major && x.Version.Minor == _applicationInfo.AppVersion.Minor);

                #endregion

                if (isExistVersion)
                {
                    IsInProgress = true;
                    _currentPageNumber = 0;
                    IsPlayOnboardingAnimation = true;
                    SetPage(_currentPageNumber);
                    // With no Open subscriber, the state is still set up, and the start is
                    // recorded in IsNeedFirstLaunch instead of being lost.
                    if (Open == null)
                    {
                        IsNeedFirstLaunch = true;
                    }
                    else
                    {
                        Open?.Invoke();
                    }                   
                }
            }
        }

        /// <summary>
        /// Rebuilds the page list for the current major.minor version on every user change. Init
        /// also renews the event subscriptions on each call.
        /// </summary>
        private void OnUserChanged(string obj)
        {
            Init();
            var rightFormat = Version.TryParse(SettingsProvider.DAMSettings.VersionOnboardingCompleted, out Version _);

            foreach (var page in _pages)
            {
                // Pages are filtered by major.minor, and AutoAdjust is kept only when auto-develop
                // is available. For 1.24 with auto-develop, the list is AutoAdjust then Export, so
                // the maximum is 2. Without auto-develop, only Export remains, so the maximum is
                // 1.
                if (page.Version.Major == _applicationInfo.AppVersion.Major && page.Version.Minor == _applicationInfo.AppVersion.Minor)
                {
                    if (page.Name != VersionOnboardingEnum.AutoAdjust)
                    {
                        _currentVersionPages.Add(page);
                    }
                    else if (_extensionsManager.IsAutoDevelopAvailable)
                    {
                        _currentVersionPages.Add(page);
                    }
                }
            }

            // The page count is fixed here and is used as the "of M" total and as the bound for
            // navigation.
            _maxPageNumber = _currentVersionPages.Count;
        }

        private void Init()
        {
            // Unsubscribing before subscribing keeps repeated user changes from adding the same
            // handler twice. All handlers are delivered on the UI thread.
            _eventAggregator.GetEvent<ShowVersionOnboarding>().Unsubscribe(StartOnboarding);
            _eventAggregator.GetEvent<HideVersionOnboarding>().Unsubscribe(Close);
            _eventAggregator.GetEvent<GoNextVersionOnboarding>().Unsubscribe(OnNextCommandExecute);
            _eventAggregator.GetEvent<ShowVersionOnboarding>().Subscribe(StartOnboarding, ThreadOption.UIThread);
            _eventAggregator.GetEvent<HideVersionOnboarding>().Subscribe(Close, ThreadOption.UIThread);
            _eventAggregator.GetEvent<GoNextVersionOnboarding>().Subscribe(OnNextCommandExecute, ThreadOption.UIThread);

            _currentPageNumber = 0;
            _currentVersionPages = new List<VersionOnboardingPage>();
            // Constructor arguments are: name, title, info, zero-based position within its
            // version, target UI element, video file, version, optional step, and last-page flag.
            // The Export position is 1 when AutoAdjust is shown ahead of it and 0 otherwise, so
            // its number and Back button match where it actually sits.
            _pages = new List<VersionOnboardingPage>
            {
                new (VersionOnboardingEnum.MergeLayers,
                    "Merging Layers",
                    "Select the layers you want to merge while holding Shift, right-click, and then click 'Merge Layers' to combine them into one.",
                    0,
                    "LeftPanel",
                    "MergeLayers.mp4",
                    new Version(1, 23),
                    null),
                new (VersionOnboardingEnum.PostCropVignette,
                    "Post-crop Vignette",
                    "By default, the vignette will now apply after cropping on all new edits.",
                    1,
                    "FilterWrapButton",
                    "PostCropVignette.mp4",
                    new Version(1, 23),
                    new VersionFilterStep(FilterType.PostCropVignette, _versionOnboardingExecutor, _instrumentCollapser, _eventAggregator),
                    true),

                new (VersionOnboardingEnum.AutoAdjust,
                    "Auto Adjust",
                    "Use Auto Adjust to instantly refine tone and contrast. Save it in a Preset to make your edits adjust automatically with a click.",
                    0,
                    "FilterWrapButton",
                    "AutoAdjust.mp4",
                    new Version(1, 24),
                    new VersionFilterStep(FilterType.AutoAdjust, _versionOnboardingExecutor, _instrumentCollapser, _eventAggregator)),

                new (VersionOnboardingEnum.Export,
                    "New Export Menu & DNG Format",
                    "Quickly export with your previous settings or use Quick Export to skip manual setup. Additionally, DNG format is now available.",
                    _extensionsManager.IsAutoDevelopAvailable ? 1 : 0,
                    "ShareButton",
                    "ExportWin.mp4",
                    new Version(1, 24),
                    null,
                    true),
            };
        }

        /// <summary>
        /// An out-of-range index leaves CurrentPage unchanged, but the "N of M" text is still
        /// updated.
        /// </summary>
        private void SetPage(int currentPageNumber)
        {
            if (_currentVersionPages != null && _currentVersionPages.Any() && _currentVersionPages.Count > currentPageNumber)
            {
                CurrentPage = _currentVersionPages[currentPageNumber];
                PageChanged?.Invoke();
                CurrentPage.Navigate();
            }

            SetTextNumber(currentPageNumber);
        }

        private void SetTextNumber(int currentPageNumber)
        {
            // For example, index 0 with two pages gives "1 of 2", with "of" translated.
            TextNumber = $"{currentPageNumber + 1} " + TranslatorExtension.Translate("of") + $" {_maxPageNumber}";
        }

        /// <summary>
        /// On the last index, this closes the onboarding and reports "Done". Otherwise it reports
        /// "Next" and advances. The analytics payload uses the title of the page being left,
        /// because Close does not change CurrentPage.
        /// </summary>
        private void OnNextCommandExecute()
        {
            if (_currentPageNumber == _maxPageNumber - 1)
            {
                Close();
                SendAnalytics(AnalyticsEventsEnum.TwinUX_Clicked, (_currentPage.Title, "Done"));
            }
            else
            {
                SendAnalytics(AnalyticsEventsEnum.TwinUX_Clicked, (_currentPage.Title, "Next"));
                NextPage();
            }
        }

        private void OnBackCommandExecute()
        {
            SendAnalytics(AnalyticsEventsEnum.TwinUX_Clicked, (_currentPage.Title, "Back"));
            PreviousPage();
        }

        private void OnCloseCommandExecute()
        {
            Close();
        }

        /// <summary>
        /// The IsInProgress guard makes repeated close requests, such as the button plus a
        /// HideVersionOnboarding event, act only once. App 1.24.3 is stored as "1.24", so
        /// StartOnboarding will not show again for 1.24.
        /// </summary>
        private void Close()
        {
            if (IsInProgress)
            {
                IsInProgress = false;
                SettingsProvider.DAMSettings.VersionOnboardingCompleted = new Version(_applicationInfo.AppVersion.Major, _applicationInfo.AppVersion.Minor).ToString();
                IsPlayOnboardingAnimation = false;
                Closing?.Invoke();
            }
        }

        private void NextPage()
        {
            // On the last page this does nothing. OnNextCommandExecute closes the onboarding
            // instead.
            if (_currentPageNumber < _maxPageNumber - 1)
            {
                _currentPageNumber++;
                // Leaves the outgoing page's step before SetPage enters the incoming one.
                CurrentPage.NavigateFrom();
                SetPage(_currentPageNumber);
            }
        }

        private void PreviousPage()
        {
            // On the first page this does nothing, because the index never goes below 0.
            if (_currentPageNumber > 0)
            {
                _currentPageNumber--;
                SetPage(_currentPageNumber);
            }
        }

        private void SendAnalytics(AnalyticsEventsEnum analyticsEvent, (string onboarding, string control) data)
        {
            Analytics.Send(analyticsEvent, data);
        }
    }
}
