/*
 * Backs an extension window: header, icon, description hint and link, HDR merge settings, and
 * commands that forward reset and remove-all-images to whatever view model the navigation service
 * currently holds. Whenever the service raises DataUpdated, the window copies reset and settings
 * availability from that current view model, refreshes the reset command and hands the HDR
 * settings back through UpdateSettings. Both constructors subscribe to DataUpdated, and only
 * Dispose removes that subscription, so the owner must dispose the instance to detach it from the
 * service.
 */
using System;
using System.Windows;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.MVVM;
using Luminar.UI.Interfaces;
using Luminar.UI.ViewModels.Dialogs;
using Prism.Commands;
using Common.Web.Helpers;
using Luminar.UI.Models;

namespace Luminar.UI.ViewModels.Extensions
{
    public class ExtensionWindowViewModel : ObservableItem, IDisposable
    {
        #region Fields

        private readonly INavigationService _navigationService;
        private DelegateCommand _resetCommand;
        private bool _isCanReset;
        private string _header;
        private bool _isShowLearnMore;
        private IDescriptionInfo _descriptionInfo;
        private HdrMergeSettingsViewModel _hdrSettings;
        private bool _isSettingsEnabled;
        private DelegateCommand _removeAllImagesCommand;
        private DelegateCommand _settingCommand;
        private DelegateCommand _openLinkCommand;
        #endregion
        #region Properties

        public bool IsCanReset
        {
            get { return _isCanReset; }
            set { SetProperty(ref _isCanReset, value); }
        }

        public bool IsSettingsEnabled
        {
            get { return _isSettingsEnabled; }
            set { SetProperty(ref _isSettingsEnabled, value); }
        }

        public HdrMergeSettingsViewModel HdrSettings
        {
            get { return _hdrSettings; }
            set { SetProperty(ref _hdrSettings, value); }
        }

        public string Header
        {
            get { return _header; }
            set { SetProperty(ref _header, value); }
        }

        public IDescriptionInfo DescriptionInfo
        {
            get { return _descriptionInfo; }
            set { SetProperty(ref _descriptionInfo, value); }
        }

        public bool IsShowLearnMore
        {
            get { return _isShowLearnMore; }
            set { SetProperty(ref _isShowLearnMore, value); }
        }

        /// <summary>
        /// IconPath and ShadowColor are plain auto-properties with no change notification; the
        /// constructors are the only code here that sets them.
        /// </summary>
        public string IconPath { get; set; }

        public string ShadowColor { get; set; }

        /// <summary>
        /// Recomputed on each read from the current DescriptionInfo rather than cached.
        /// </summary>
        public bool HasInfo => GetHasInfo();
        #endregion
        #region Constructors

        /// <summary>
        /// Settings start disabled and a default HdrMergeSettings is wrapped, so HdrSettings is not
        /// null when OnDataUpdated writes to it.
        /// </summary>
        public ExtensionWindowViewModel(INavigationService navigationService,
            IApplicationInfo applicationInfo, string header, string iconPath, string shadowColor,
            IDescriptionInfo descriptionInfo)
        {
            _navigationService = navigationService;
            _navigationService.DataUpdated += OnDataUpdated;
            IsShowLearnMore = !applicationInfo.IsChineseVersion;
            Header = header;
            DescriptionInfo = descriptionInfo;
            IconPath = iconPath;
            ShadowColor = shadowColor;
            IsSettingsEnabled = false;
            HdrSettings = new HdrMergeSettingsViewModel(new HdrMergeSettings());
        }
        
        /// <summary>
        /// Same wiring as the other constructor, but with caller-supplied HDR settings and settings
        /// initially enabled.
        /// </summary>
        public ExtensionWindowViewModel(INavigationService navigationService,
            IApplicationInfo applicationInfo, HdrMergeSettings settings, string header, string iconPath, string shadowColor,
            IDescriptionInfo descriptionInfo)
        {
            _navigationService = navigationService;
            _navigationService.DataUpdated += OnDataUpdated;
            IsShowLearnMore = !applicationInfo.IsChineseVersion;
            Header = header;
            DescriptionInfo = descriptionInfo;
            IconPath = iconPath;
            ShadowColor = shadowColor;
            IsSettingsEnabled = true;
            HdrSettings = new HdrMergeSettingsViewModel(settings);
        }
        #endregion
        #region Commands

        public DelegateCommand ResetCommand
        {
            get
            {
                // Created once and cached; its CanExecute reads the live current view model, so
                // OnDataUpdated must call RaiseCanExecuteChanged for bound buttons to re-query it.
                return _resetCommand = _resetCommand ?? new DelegateCommand(ResetCommandExecute,
                           ResetCommandCanExecute);
            }
        }

        public DelegateCommand RemoveAllImagesCommand
        {
            get
            {
                return _removeAllImagesCommand =
                    _removeAllImagesCommand ?? new DelegateCommand(RemoveAllImagesCommandExecute);
            }
        }

        public DelegateCommand SettingCommand
        {
            get
            {
                return _settingCommand =
                    _settingCommand ?? new DelegateCommand(SettingCommandExecute);
            }
        }

        public DelegateCommand OpenLinkCommand
        {
            get
            {
                // Same lazy one-time creation as the other commands, with the assignment placed
                // inside the null-coalescing branch.
                return _openLinkCommand ?? (_openLinkCommand = new DelegateCommand(OpenLinkCommandExecute));
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Runs on each DataUpdated; with no current view model nothing changes, and the window
        /// keeps its previous flags. Flags are copied first, then the reset command is notified,
        /// then the HDR flags are set on HdrSettings before it is passed to UpdateSettings, so the
        /// service receives the updated values.
        /// </summary>
        private void OnDataUpdated()
        {
            var currentViewModel = _navigationService.CurrentViewModel;
            if (currentViewModel != null)
            {
                IsCanReset = currentViewModel.IsCanReset;
                IsSettingsEnabled = currentViewModel.IsSettingsEnabled;
                ResetCommand.RaiseCanExecuteChanged();
                HdrSettings.IsHdrSettingsEnabled = currentViewModel.IsHdrSettingsEnabled;
                HdrSettings.IsNotSingleBracket = currentViewModel.IsNotSingleBracket;
                _navigationService.UpdateSettings(HdrSettings);
            }

        }

        /// <summary>
        /// Both parts are required: hint "x" with an empty link gives false, an empty hint gives
        /// false whatever the link, and a null DescriptionInfo gives false through the
        /// null-conditional reads.
        /// </summary>
        private bool GetHasInfo()
        {
            if (string.IsNullOrEmpty(_descriptionInfo?.Hint))
            {
                return false;
            }

            return !string.IsNullOrEmpty(_descriptionInfo?.Link);
        }

        private void ResetCommandExecute()
        {
            // The null-conditional makes the command a no-op when there is no current view model;
            // the same holds for RemoveAllImagesCommandExecute.
            _navigationService.CurrentViewModel?.Reset();
        }

        private void RemoveAllImagesCommandExecute()
        {
            _navigationService.CurrentViewModel?.RemoveAllImages();
        }

        protected void SettingCommandExecute()
        {
            // Only sends an analytics event; no settings state changes here.
            Analytics.Send(AnalyticsEventsEnum.UI_ZipModuleSettingsOpen);
        }

        /// <summary>
        /// Reads the live current view model rather than the cached IsCanReset property, so the
        /// answer reflects it even between DataUpdated events.
        /// </summary>
        private bool ResetCommandCanExecute()
        {
            return _navigationService.CurrentViewModel != null
                && _navigationService.CurrentViewModel.IsCanReset;
        }

        private void OpenLinkCommandExecute()
        {
            UrlManager.OpenUrl(_descriptionInfo?.Link, false, true);
        }

        #endregion

        public void Dispose()
        {
            // Removes the handler added in the constructor; while it is attached, the service
            // holds a reference to this instance and keeps calling OnDataUpdated.
            _navigationService.DataUpdated -= OnDataUpdated;
        }
    }
}
