/*
 * Runs a multi-page onboarding walkthrough. The page list is built once in the constructor, and
 * the Next and Back commands move an index through it. The current page and an "N of M" label are
 * published as bindable properties. StartOnboarding runs from the ShowOnboarding event on the UI
 * thread and resets to the first page, starts the animation flag, and raises Open, or sets
 * IsNeedFirstLaunch if nothing has subscribed to Open yet. Next on the last page, and Close, clear
 * the animation flag and raise Closing. Every navigation step sends analytics naming the page left
 * and the page reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Web.Helpers;
using Common.Web.Licensing;
using Prism.Commands;
using Prism.Events;

namespace Luminar5.UI.ViewModels.Onboarding
{
    public class OnboardingViewModel : ObservableItem
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ILicenseChecker _licenseChecker;
        private readonly IApplicationInfo _applicationInfo;
        private bool _isPlayOnboardingAnimation;
        
        private int _currentPageNumber;
        /// <summary>
        /// Holds the page count, not the last index: 6 when Extras is inserted and 5 when it is
        /// not, so the last valid index is _maxPageNumber - 1.
        /// </summary>
        private int _maxPageNumber;
        private List<OnboardingPage> _pages;
        private string _textNumber;
        private OnboardingPage _currentPage;
        private DelegateCommand _nextCommand;
        private DelegateCommand _backCommand;
        private DelegateCommand _closeCommand;
        
        public event Action PageChanged;
        public event Action Closing;
        public event Action Open;

        /// <summary>
        /// Set when onboarding starts before any Open handler exists, so a later subscriber can
        /// check it and open itself; nothing in this class clears it.
        /// </summary>
        public bool IsNeedFirstLaunch { get; set; }

        public bool IsPlayOnboardingAnimation
        {
            get => _isPlayOnboardingAnimation;
            private set => SetProperty(ref _isPlayOnboardingAnimation, value);
        }

        public OnboardingPage CurrentPage
        {
            get => _currentPage;
            private set => SetProperty(ref _currentPage, value);
        }

        public string TextNumber
        {
            get => _textNumber;
            private set => SetProperty(ref _textNumber, value);
        }
        
        public DelegateCommand NextCommand => _nextCommand ??=  new DelegateCommand(OnNextCommandExecute);

        public DelegateCommand BackCommand => _backCommand ??= new DelegateCommand(OnBackCommandExecute );

        public DelegateCommand CloseCommand => _closeCommand ??= new DelegateCommand(OnCloseCommandExecute );

        public OnboardingViewModel(IEventAggregator eventAggregator, ILicenseChecker licenseChecker, IApplicationInfo applicationInfo)
        {
            _eventAggregator = eventAggregator;
            _licenseChecker = licenseChecker;
            _applicationInfo = applicationInfo;

            Init();
        }
        
        public void StartOnboarding()
        {
            // In the lite version the call does nothing: no page reset, no animation flag, no
            // analytics and no Open.
            if (!_licenseChecker.IsLiteVersion)
            {
                _currentPageNumber = 0;
                SetPage(_currentPageNumber);
                IsPlayOnboardingAnimation = true;
                SendAnalytics(AnalyticsEventsEnum.OnboardingOpen, _currentPage?.Name);

                // With no Open subscriber, the request is recorded in IsNeedFirstLaunch instead of
                // being lost.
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
       
        private void Init()
        {
            // Subscribed in the constructor, so each ShowOnboarding published afterwards restarts
            // the walkthrough from the first page.
            _eventAggregator.GetEvent<ShowOnboarding>().Subscribe(StartOnboarding, ThreadOption.UIThread);
            
            _currentPageNumber = 0;

            // The numeric argument matches each page's final position. Export gets 4 when Extras
            // is left out and 5 when Extras is inserted before it.
            _pages = new List<OnboardingPage>
            {
                new ("Catalog", "Add and organize photos", "Organize your photos in a convenient way", 0, "catalog", "Catalog.json" ),
                new ("Presets", "Start with one click", "Experiment and get amazing results in one click", 1, "presets",  "Presets-1.json"),
                new ("Presets", "Start with one click", "Experiment and get amazing results in one click", 2, "presets",  "Presets-2.json"),
                new ("Edits", "Explore every detail", "Try the easy-to-use tools", 3, "edit",  "Edit.json"),
                new ("Export", "Share your results", "Export photos in a handy way", _applicationInfo.IsChineseVersion? 4 : 5, "ShareButton",  "Share.json", true)
            };

            if (!_applicationInfo.IsChineseVersion)
            {
                // Inserting at Count - 1 (index 4) puts Extras just before Export, so Export stays
                // last and moves to index 5.
                _pages.Insert(
                    _pages.Count - 1,
                    new ("Extras", "Empower your experience", "Bring your photos to the next level with powerful extensions and additional assets", 4, "ExtensionsShop", "Extras.json"));
            }
            
            // Read after the optional insert, so the count and the label include Extras only when
            // it was added.
            _maxPageNumber = _pages.Count;
            SetPage(_currentPageNumber);
        }
        
        private void SetPage(int currentPageNumber)
        {
            // An out-of-range index leaves CurrentPage unchanged and raises no PageChanged, but
            // the label below is still rewritten.
            if (_pages != null && _pages.Any() && _pages.Count > currentPageNumber)
            {
                CurrentPage = _pages[currentPageNumber];
                PageChanged?.Invoke();
            }
            
            SetTextNumber(currentPageNumber);
        }
        
        private void SetTextNumber(int currentPageNumber)
        {
            // Converts the zero-based index to one-based: index 2 of 6 pages shows "3 of 6", with
            // "of" translated.
            TextNumber = $"{currentPageNumber + 1} {"of".Translate()} {_maxPageNumber}";
        }

        private void OnNextCommandExecute()
        {
            // On the last page Next finishes the walkthrough instead of advancing, and the index
            // stays on that page.
            if (_currentPageNumber == _maxPageNumber - 1)
            {
                SendAnalytics(AnalyticsEventsEnum.OnboardingFinish, _currentPage?.Name);
                IsPlayOnboardingAnimation = false;
                Closing?.Invoke();

                return;
            }
            
            // The first event carries the page being left. NextPage then updates _currentPage
            // through SetPage, so the second event carries the page arrived at.
            SendAnalytics(AnalyticsEventsEnum.OnboardingNext, _currentPage?.Name);
            NextPage();
            SendAnalytics(AnalyticsEventsEnum.OnboardingOpen, _currentPage?.Name);
        }

        private void OnBackCommandExecute()
        {
            // On the first page PreviousPage does nothing, so both events name the same page.
            SendAnalytics(AnalyticsEventsEnum.OnboardingPrev, _currentPage?.Name);
            PreviousPage();
            SendAnalytics(AnalyticsEventsEnum.OnboardingOpen, _currentPage?.Name);
        }

        private void OnCloseCommandExecute()
        {
            SendAnalytics(AnalyticsEventsEnum.OnboardingClose, _currentPage?.Name);
            IsPlayOnboardingAnimation = false;
            Closing?.Invoke();
        }
        
        private void NextPage()
        {
            // Keeps the index within 0 to _maxPageNumber - 1 even if called outside
            // OnNextCommandExecute.
            if (_currentPageNumber < _maxPageNumber - 1)
            {
                _currentPageNumber++;
                SetPage(_currentPageNumber);
            }
        }

        private void PreviousPage()
        {
            if (_currentPageNumber > 0)
            {
                _currentPageNumber--;
                SetPage(_currentPageNumber);
            }
        }

        private void SendAnalytics(AnalyticsEventsEnum analyticsEvent, string action = null)
        {
            Analytics.Send(analyticsEvent, action);
        }
    }
}
