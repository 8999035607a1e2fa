/*
 * Backs the library's right-hand panel: it exposes image actions (pick flag, rotate, copy and
 * paste adjustments), upgrade banner visibility, and flags for which extension and generative
 * tools may be shown. It also owns the view model for each of these tools. The constructor takes
 * command managers from the shared mediator container, subscribes to extension-manager, license
 * and image events, builds the tool view models, then applies the collapsed-extension set read
 * once from common settings. After that the class is event driven: handlers re-raise property and
 * can-execute notifications so bindings re-read computed properties, which read extension, license
 * and settings state live. When an extension gets installed, its tool view model refreshes its
 * discovered state, is recorded as collapsed in settings and applies the collapsed set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Loader;
using Common.Core.Interfaces;
using Common.Files;
using Common.Infrastructure;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Events.LicenseEvents;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.CommandManagers;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.UI.Constants;
using Common.Web;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using LuminarAI.Core;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.UI.Interfaces;
using Luminar5.UI.ViewModels.RightPanel.Library.Generative.ToolsViewModel;
using Luminar5.UI.ViewModels.RightPanel.Library.Panorama;
using Prism.Commands;
using Prism.Events;
using Common.Infrastructure.Mediators.Abstract;
using Luminar5.UI.ViewModels.RightPanel.Extension;
using Luminar5.UI.ViewModels.RightPanel.ToolViewModels;

namespace Luminar5.UI.ViewModels.RightPanel.Library
{
    /// <summary>
    /// Almost every public member is a computed getter over the extension manager, license checker
    /// or settings, so correct display depends on raising a change notification whenever one of
    /// those sources changes.
    /// </summary>
    public class LibraryRightPanelViewModel : ObservableItem
    {
        /// <summary>
        /// The upgrade banner shows only while the stored banner version is below this value, and
        /// closing the banner stores this value. Raising the constant makes the banner eligible
        /// again for users who closed it at a lower version.
        /// </summary>
        private const int CurrentBannerVersion = 1;

        /// <summary>
        /// Translated once, when the instance is created; the stored string is not re-read
        /// afterward.
        /// </summary>
        private readonly string _upgradeText = TranslatorExtension.Translate("Unlock advanced features\\nand limitless creativity.");

        /// <summary>
        /// Image commands come from the common command mediator, and gallery and attribute commands
        /// from the DAM mediator, all resolved in the constructor.
        /// </summary>
        private readonly ImageCommandManager _imageCommands;
        private readonly GalleryCommandManager _galleryCommands;
        private readonly AttributesCommandManager _attributesCommandManager;
        private readonly MainContainer _mainContainer;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDispatcher _dispatcher;

        private readonly IExtensionsManager _extensionsManager;
        private readonly ILicenseChecker _licenseChecker;
        private readonly ICommonSettings _commonSettings;
        private readonly IDAMSettings _settings;
        private readonly IApplicationInfo _applicationInfo;
        /// <summary>
        /// Backing fields for lazily built commands: each is created on the first read of its
        /// property and reused after that.
        /// </summary>
        private DelegateCommand _pickCommand;
        private DelegateCommand _copyAdjustmentCommand;
        private DelegateCommand _pasteAdjustmentCommand;
        private DelegateCommand _showFreemiumUpgradeCommand;
        private DelegateCommand _showUpgradeCommand;
        private DelegateCommand _closeFreemiumUpgradeCommand;
        private DelegateCommand _closeUpgradeCommand;
        /// <summary>
        /// Obtained once in the constructor and never reassigned; it is passed to every
        /// SetIsCollapsed call, while new names are added through the settings object rather than
        /// through this read-only reference.
        /// </summary>
        private readonly IReadOnlySet<string> _collapsedExtensions;

        public string UpgradeText => _upgradeText;
        public GenEraseToolViewModel GenEraseToolViewModel { get; }
        public GenSwapToolViewModel GenSwapToolViewModel { get; }
        public GenExpandToolViewModel GenExpandToolViewModel { get; }
        public ExifInfoViewModel ExifInfoViewModel { get; }
        public HdrMergeToolViewModel HdrMergeToolViewModel { get; }
        public UpscaleToolViewModel UpscaleToolViewModel { get; }
        public PhotoRestorationToolViewModel PhotoRestorationToolViewModel { get; }
        public Luminar5.UI.ViewModels.RightPanel.Library.Panorama.PanoramaStitchingToolViewModel PanoramaToolViewModel { get; }
        public FocusStackingToolViewModel FocusStackingToolViewModel { get; }

        public bool IsHDRMergeInstalled => _extensionsManager.IsHDRMergeInstalled;
        public bool IsFocusStackingInstalled => _extensionsManager.IsFocusStackingInstalled;
        public bool IsUpscaleInstalled => _extensionsManager.IsUpscaleInstalled;
        public bool IsGenEraseAvailable => _extensionsManager.IsGenEraseAvailable;
        public bool IsGenExpandAvailable => _extensionsManager.IsGenExpandAvailable;
        public bool IsGenSwapAvailable => _extensionsManager.IsGenSwapAvailable;
        public bool IsPanoramaInstalled => _extensionsManager.IsPanoramaInstalled;
        public bool IsUpgradeVisible => IsShowUpgradeBanner();
        /// <summary>
        /// Visible only for freemium users who have not dismissed it;
        /// CloseFreemiumUpgradeCommandExecute sets the dismissal flag in the DAM settings.
        /// </summary>
        public bool IsFreemiumUpgradeVisible => _licenseChecker.IsFreemium && !_settings.IsNewFreemiumUpgradeClosed;
        public bool IsShowGenerativeTool => GetIsShowGenerativeTool();

        /// <summary>
        /// True when at least one of HDR merge, focus stacking or panorama is available; these read
        /// the Available flags, not the Installed flags used above.
        /// </summary>
        public bool IsAnyMergeToolsExtensionAvailable => _extensionsManager.IsHDRMergeAvailable ||
                                                         _extensionsManager.IsFocusStackingAvailable ||
                                                         _extensionsManager.IsPanoramaAvailable;

        public bool IsAllExtensionAvailable => _extensionsManager.IsAllExtentionAvailable;
        public bool IsHDRMergeAvailable => _extensionsManager.IsHDRMergeAvailable;
        public bool IsFocusStackingAvailable => _extensionsManager.IsFocusStackingAvailable;
        public bool IsPanoramaAvailable => _extensionsManager.IsPanoramaAvailable;

        public bool IsEnhancementToolsAvailable => _extensionsManager.IsUpscaleAvailable ||
                                                   _extensionsManager.IsPhotoRestorationAvailable;

        public bool IsUpscaleAvailable => _extensionsManager.IsUpscaleAvailable;
        /// <summary>
        /// Reported false in the Chinese build even when the extension manager marks photo
        /// restoration available.
        /// </summary>
        public bool IsPhotoRestorationAvailable => _extensionsManager.IsPhotoRestorationAvailable && !_applicationInfo.IsChineseVersion;

        /// <summary>
        /// With no selected model this reads None, and IsVideo reads false, instead of failing on
        /// null.
        /// </summary>
        public ImageFlagType ImageFlag => _mainContainer.SelectedModel?.ImageFlag ?? ImageFlagType.None;
        public bool IsVideo => _mainContainer.SelectedModel?.IsVideo ?? false;

        /// <summary>
        /// Converted once and cached, so RaiseCanExecuteChanged in the handlers reaches the same
        /// instance the property returns to bindings.
        /// </summary>
        public DelegateCommand CopyAdjustmentCommand => _copyAdjustmentCommand ??= _galleryCommands.CopyAdjustment.ToDelegateCommand();
        public DelegateCommand PasteAdjustmentCommand => _pasteAdjustmentCommand ??= _galleryCommands.PasteAdjustment.ToDelegateCommand();

        public DelegateCommand PickCommand => _pickCommand ?? (_pickCommand =
            new DelegateCommand(PickExecute, PickCanExecute));

        /// <summary>
        /// Not stored in a field; each read calls ToDelegateCommand on the rotate-left command
        /// again.
        /// </summary>
        public DelegateCommand RotateCommand => _imageCommands.RotateLeft.ToDelegateCommand();

        public DelegateCommand ShowUpgradeCommand => _showUpgradeCommand ?? (_showUpgradeCommand =
            new DelegateCommand(ShowUpgradeCommandExecute));

        public DelegateCommand ShowFreemiumUpgradeCommand => _showFreemiumUpgradeCommand ?? (_showFreemiumUpgradeCommand =
            new DelegateCommand(ShowFreemiumUpgradeCommandExecute));

        public DelegateCommand CloseFreemiumUpgradeCommand => _closeFreemiumUpgradeCommand ?? (_closeFreemiumUpgradeCommand =
            new DelegateCommand(CloseFreemiumUpgradeCommandExecute));

        public DelegateCommand CloseUpgradeCommand => _closeUpgradeCommand ?? (_closeUpgradeCommand =
            new DelegateCommand(CloseUpgradeCommandExecute));

        /// <summary>
        /// Most parameters are only forwarded to the tool view models. Fields are set before any
        /// subscription, and all five extension tool view models exist before
        /// SetIsExtensionsCollapsed runs at the end, because that method calls into each of them.
        /// </summary>
        public LibraryRightPanelViewModel(
            IEventAggregator eventAggregator,
            MainContainer container,
            IPluginManager pluginManager,
            IEventMediatorContainer eventMediator,
            IPreviewGetter previewGetter,
            IDispatcher dispatcher,
            HdrMergeModel hdrMergeModel,
            FocusStackingModel focusStacking,
            UpscaleModel upscaleModel,
            PhotoRestorationModel photoRestorationModel,
            PanoramaModel panoramaModel,
            GalleryManager galleryManager,
            IExtensionsManager extensionsManager,
            ILicenseChecker licenseChecker,
            ICommonSettings commonSettings,
            IDialogCreator dialogCreator,
            IPanoramaViewAssociation panoramaViewAssociation,
            IHdrMergeViewAssociation hdrViewAssociation,
            IExifLoader exifLoader,
            IPanoramaComposerStorage composerStorage,
            MainContainer mainContainer,
            IPanoramaNavigationService panoramaNavigationService,
            IHdrMergeNavigationService hdrMergeNavigationService,
            IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
            IDAMSettings settings,
            IFreemiumFeatureHelper freemiumFeatureHelper,
            IApplicationInfo applicationInfo,
            IOnlineUrls onlineUrls,
            IPathsProvider pathsProvider,
            IDescriptionInfoProvider descriptionInfoProvider)
        {
            // Command mediators are taken from the static singleton container, not from the
            // injected parameters.
            var damCommandManager = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();
            var commonCommandManager = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();

            _imageCommands = commonCommandManager.ImageCommands;
            _galleryCommands = damCommandManager.GalleryCommands;
            _attributesCommandManager = damCommandManager.AttributesCommands;
            _eventAggregator = eventAggregator;
            _dispatcher = dispatcher;
            _extensionsManager = extensionsManager;
            _licenseChecker = licenseChecker;
            _commonSettings = commonSettings;
            _settings = settings;
            _mainContainer = container;
            _applicationInfo = applicationInfo;
            // Install events go to the Activate methods below. Availability events only re-raise
            // notifications, except photo restoration, which also updates its tool view model.
            _extensionsManager.HDRMergeInstalled += OnHDRMergeInstalled;
            _extensionsManager.FocusStackingInstalled += OnFocusStackingInstalled;
            _extensionsManager.UpscaleInstalled += OnUpscaleInstalled;
            _extensionsManager.PanoramaInstalled += OnPanoramaStitchingInstalled;
            _extensionsManager.GenEraseAvailabilityChanged += OnGenEraseAvailabilityChanged;
            _extensionsManager.GenSwapAvailabilityChanged += OnGenSwapAvailabilityChanged;
            _extensionsManager.GenExpandAvailabilityChanged += OnGenExpandAvailabilityChanged;
            _extensionsManager.PhotoRestorationAvailabilityChanged += OnPhotoRestorationAvailabilityChanged;
            _extensionsManager.FiltersInstalled += OnFiltersInstalled;

            // A flag change refreshes ImageFlag. The first change to an image and an adjustment
            // reset both re-query copy-adjustment availability through UpdateCommands.
            var imageModelEvents = eventMediator.GetEvents<ImageModelEventsGroup>();
            imageModelEvents.FlagUpdated.Subscribe(OnFlagUpdated);
            imageModelEvents.ImageFirstlyChanged.Subscribe(OnImageFirstlyChanged);
            
            // Selection changes come through Prism's event aggregator, not through the image-model
            // event group.
            eventAggregator.GetEvent<SelectedImageModelChanged>().Subscribe(OnSelectedImageModelChanged);
            eventAggregator.GetEvent<AdjustmentReset>().Subscribe(OnAdjustmentReset);
         
            // The three generative tool view models receive only the gallery commands; the tool
            // view models below get the shared services and settings directly.
            GenEraseToolViewModel = new GenEraseToolViewModel(damCommandManager.GalleryCommands);
            GenSwapToolViewModel = new GenSwapToolViewModel(damCommandManager.GalleryCommands);
            GenExpandToolViewModel = new GenExpandToolViewModel(damCommandManager.GalleryCommands);
            ExifInfoViewModel = new ExifInfoViewModel(eventAggregator, pluginManager);

            HdrMergeToolViewModel = new HdrMergeToolViewModel(
                previewGetter, dispatcher, hdrMergeModel,
                galleryManager, commonSettings, mainContainer,
                exifLoader, eventAggregator, hdrViewAssociation,
                hdrMergeNavigationService, featuresDiscoverabilityHelper, extensionsManager,
                settings, freemiumFeatureHelper, pathsProvider, applicationInfo, descriptionInfoProvider);

            FocusStackingToolViewModel = new FocusStackingToolViewModel(
                previewGetter, focusStacking, galleryManager,
                commonSettings, mainContainer, featuresDiscoverabilityHelper, extensionsManager,
                settings, freemiumFeatureHelper, pathsProvider, applicationInfo, descriptionInfoProvider);

            UpscaleToolViewModel = new UpscaleToolViewModel(previewGetter, upscaleModel,
                galleryManager, commonSettings,
                eventAggregator, mainContainer,
                featuresDiscoverabilityHelper, extensionsManager, settings,
                freemiumFeatureHelper, onlineUrls, pathsProvider, applicationInfo, descriptionInfoProvider);

            PhotoRestorationToolViewModel = new PhotoRestorationToolViewModel(
                previewGetter,
                photoRestorationModel,
                galleryManager,
                commonSettings,
                eventAggregator,
                mainContainer,
                featuresDiscoverabilityHelper,
                extensionsManager,
                settings,
                freemiumFeatureHelper, pathsProvider, applicationInfo, descriptionInfoProvider);

            PanoramaToolViewModel = new PanoramaStitchingToolViewModel(
                previewGetter, panoramaModel, galleryManager, commonSettings, dialogCreator,
                panoramaViewAssociation, exifLoader, composerStorage,
                eventAggregator, mainContainer, panoramaNavigationService, featuresDiscoverabilityHelper, extensionsManager,
                settings, freemiumFeatureHelper, pathsProvider, applicationInfo, descriptionInfoProvider);

            // On a user change, OnUserNameChanged re-announces the license- and
            // extension-dependent properties.
            licenseChecker.UserChanged += OnUserNameChanged;

            _collapsedExtensions = commonSettings.GetCollapsedExtensions();
            // Saves each tool's expanded state when the default load context starts unloading,
            // which happens at process shutdown. The closure keeps this instance reachable, and
            // the handler is never removed.
            AssemblyLoadContext.Default.Unloading += (_) =>
            {
                SaveExtensionsExpandedStates();
            };
            
            // Must run after all five tool view models are built, since it calls SetIsCollapsed on
            // each.
            SetIsExtensionsCollapsed();
        }

        /// <summary>
        /// True when any generative tool is available or the license has one of the listed
        /// subscription kinds, but always false in the Chinese build. Example: with no generative
        /// tool available but IsAIYear true, the section still shows outside the Chinese build.
        /// </summary>
        private bool GetIsShowGenerativeTool()
        {
            return (IsGenEraseAvailable || IsGenExpandAvailable || IsGenSwapAvailable ||
                    _licenseChecker.IsExistProSubscription || _licenseChecker.IsExistOverdueSubscription
                    || _licenseChecker.IsPassCJP || _licenseChecker.IsAIYear || _licenseChecker.IsSubscription)
                   && !_applicationInfo.IsChineseVersion;
        }
        
        /// <summary>
        /// Shows the banner only outside the Chinese build, for non-freemium users whose stored
        /// banner version is below CurrentBannerVersion, and only when something is left to
        /// upgrade: a lite license, any missing generative tool, no year-type license, or not all
        /// extensions available. Example: stored version 0, not lite, all three generative tools
        /// and all extensions available, IsSubscription true gives false; making GenSwap
        /// unavailable makes it true.
        /// </summary>
        private bool IsShowUpgradeBanner()
        {
            var isGenerateToolsAvailable = IsGenEraseAvailable && IsGenExpandAvailable && IsGenSwapAvailable;
            var isYearUser = _licenseChecker.IsSubscription || _licenseChecker.IsPassCJP || _licenseChecker.IsAIYear;

            return !_applicationInfo.IsChineseVersion && _settings.BannerVersion < CurrentBannerVersion && !_licenseChecker.IsFreemium &&
                   (_licenseChecker.IsLiteVersion || !isGenerateToolsAvailable || !isYearUser || !IsAllExtensionAvailable);
        }
        
        /// <summary>
        /// The parameters are ignored; state is re-read from the main container. All refreshes are
        /// queued through BeginInvoke, so they run after this handler returns rather than inside
        /// the event call.
        /// </summary>
        private void OnSelectedImageModelChanged(SelectedImageChangedParameters parameters)
        {
            _dispatcher.BeginInvoke(() =>
            {
                CopyAdjustmentCommand.RaiseCanExecuteChanged();
                PasteAdjustmentCommand.RaiseCanExecuteChanged();
                PickCommand.RaiseCanExecuteChanged();
                RotateCommand.RaiseCanExecuteChanged();

                RaisePropertyChanged(nameof(ImageFlag));
                RaisePropertyChanged(nameof(IsVideo));
            });
        }

        private void PickExecute()
        {
            // Toggles the flag: Flagged becomes None, and any other value, including None, becomes
            // Flagged.
            var flag = ImageFlag == ImageFlagType.Flagged ? ImageFlagType.None : ImageFlagType.Flagged;

            // The flag is applied through the attributes command manager, not set on the model
            // here.
            _attributesCommandManager.SetFlag.Execute(flag);
        }

        private bool PickCanExecute()
        {
            // Needs a selected model that is neither a tutorial image nor trashed; a null
            // selection fails the property pattern, so the command is disabled when nothing is
            // selected. IsCurrentNodeLuminarMobile must also be false.
            return _mainContainer.SelectedModel is {IsImageTutorial: false} and {IsTrashed: false} &&
                   !_mainContainer.IsCurrentNodeLuminarMobile;
        }

        /// <summary>
        /// The flag argument is ignored; ImageFlag is re-read from the selected model.
        /// </summary>
        private void OnFlagUpdated(ImageFlagType flag)
        {
            RaisePropertyChanged(nameof(ImageFlag));
        }

        /// <summary>
        /// Only copy-adjustment availability is refreshed on this path.
        /// </summary>
        private void OnImageFirstlyChanged(IDAMImageModel image)
        {
            UpdateCommands();
        }

        private void OnAdjustmentReset()
        {
            UpdateCommands();
        }

        /// <summary>
        /// Both upgrade commands send the same analytics label and differ only in the event they
        /// publish.
        /// </summary>
        private void ShowFreemiumUpgradeCommandExecute()
        {
            _eventAggregator.GetEvent<ShowUpgrade>().Publish();

            Analytics.SendAsync(AnalyticsEventsEnum.AboutPanel, "Upgrade");
        }
        
        private void ShowUpgradeCommandExecute()
        {
            _eventAggregator.GetEvent<ShowUpgradeShop>().Publish();

            Analytics.SendAsync(AnalyticsEventsEnum.AboutPanel, "Upgrade");
        }
        
        /// <summary>
        /// The dismissal is stored before the notification, so the re-read IsFreemiumUpgradeVisible
        /// already sees the closed flag.
        /// </summary>
        private void CloseFreemiumUpgradeCommandExecute()
        {
            _settings.IsNewFreemiumUpgradeClosed = true;
            RaisePropertyChanged(nameof(IsFreemiumUpgradeVisible));

            Analytics.SendAsync(AnalyticsEventsEnum.AboutPanel, "Close");
        }

        /// <summary>
        /// Storing CurrentBannerVersion makes the version check fail, so the banner stays hidden
        /// until that constant is raised above the stored value.
        /// </summary>
        private void CloseUpgradeCommandExecute()
        {
            _settings.BannerVersion = CurrentBannerVersion;
            RaisePropertyChanged(nameof(IsUpgradeVisible));

            Analytics.SendAsync(AnalyticsEventsEnum.AboutPanel, "Close");
        }

        /// <summary>
        /// The user name is unused. Each availability and visibility property is re-raised so
        /// bindings re-read it from the extension manager and license checker.
        /// </summary>
        private void OnUserNameChanged(string userName)
        {
            RaisePropertyChanged(nameof(IsHDRMergeInstalled));
            RaisePropertyChanged(nameof(IsFocusStackingInstalled));
            RaisePropertyChanged(nameof(IsUpscaleInstalled));
            RaisePropertyChanged(nameof(IsPanoramaInstalled));
            RaisePropertyChanged(nameof(IsHDRMergeAvailable));
            RaisePropertyChanged(nameof(IsFocusStackingAvailable));
            RaisePropertyChanged(nameof(IsUpscaleAvailable));
            RaisePropertyChanged(nameof(IsEnhancementToolsAvailable));
            RaisePropertyChanged(nameof(IsPanoramaAvailable));
            RaisePropertyChanged(nameof(IsPhotoRestorationAvailable));
            RaisePropertyChanged(nameof(IsGenEraseAvailable));
            RaisePropertyChanged(nameof(IsGenExpandAvailable));
            RaisePropertyChanged(nameof(IsGenSwapAvailable));
            RaisePropertyChanged(nameof(IsAnyMergeToolsExtensionAvailable));
            RaisePropertyChanged(nameof(IsShowGenerativeTool));
            RaisePropertyChanged(nameof(IsUpgradeVisible));
            RaisePropertyChanged(nameof(IsFreemiumUpgradeVisible));
        }

        /// <summary>
        /// Queued through the dispatcher like the selection handler; only CopyAdjustmentCommand is
        /// refreshed here, not paste, pick or rotate.
        /// </summary>
        private void UpdateCommands()
        {
            _dispatcher.BeginInvoke(() => { CopyAdjustmentCommand.RaiseCanExecuteChanged(); });
        }

        /// <summary>
        /// Each install handler forwards to the matching Activate method.
        /// </summary>
        private void OnHDRMergeInstalled()
        {
            ActivateHdrMerge();
        }

        private void OnFocusStackingInstalled()
        {
            ActivateFocusStacking();
        }

        private void OnUpscaleInstalled()
        {
            ActivateUpscale();
        }

        private void OnPanoramaStitchingInstalled()
        {
            ActivatePanoramaStitching();
        }
  
        /// <summary>
        /// A generative availability change affects only that tool's flag and the combined
        /// IsShowGenerativeTool.
        /// </summary>
        private void OnGenEraseAvailabilityChanged()
        {
            RaisePropertyChanged(nameof(IsGenEraseAvailable));
            UpdateGenerativeProperties();
        }
        
        private void OnGenSwapAvailabilityChanged()
        {
            RaisePropertyChanged(nameof(IsGenSwapAvailable));
            UpdateGenerativeProperties();
        }

        private void OnGenExpandAvailabilityChanged()
        {
            RaisePropertyChanged(nameof(IsGenExpandAvailable));
            UpdateGenerativeProperties();
        }
        
        /// <summary>
        /// Besides the notifications, this repeats the install sequence: refresh discovery, add the
        /// tool to the collapsed list in settings, then apply the collapsed set.
        /// </summary>
        private void OnPhotoRestorationAvailabilityChanged()
        {
            RaisePropertyChanged(nameof(IsPhotoRestorationAvailable));
            RaisePropertyChanged(nameof(IsEnhancementToolsAvailable));
            PhotoRestorationToolViewModel.UpdateIsDiscovered();
            _commonSettings.AddCollapsedExtension(PhotoRestorationToolViewModel.ExtensionName);
            PhotoRestorationToolViewModel.SetIsCollapsed(_collapsedExtensions);
        }
        
        /// <summary>
        /// Sequence shared by all four install handlers: announce the installed flag, refresh the
        /// merge and enhancement group flags, refresh the tool's discovered state, then add its
        /// extension name to the collapsed list in settings and apply the collapsed set to the
        /// tool.
        /// </summary>
        private void ActivateHdrMerge()
        {
            RaisePropertyChanged(nameof(IsHDRMergeInstalled));
            UpdateNonGenerativeProperties();

            HdrMergeToolViewModel.UpdateIsDiscovered();
            // The name is added through the settings object, while SetIsCollapsed receives the set
            // read at construction.
            _commonSettings.AddCollapsedExtension(HdrMergeToolViewModel.ExtensionName);
            HdrMergeToolViewModel.SetIsCollapsed(_collapsedExtensions);
        }

        private void ActivateFocusStacking()
        {
            RaisePropertyChanged(nameof(IsFocusStackingInstalled));
            UpdateNonGenerativeProperties();

            FocusStackingToolViewModel.UpdateIsDiscovered();
            _commonSettings.AddCollapsedExtension(FocusStackingToolViewModel.ExtensionName);
            FocusStackingToolViewModel.SetIsCollapsed(_collapsedExtensions);
        }

        /// <summary>
        /// Upscale also calls UpdateNonGenerativeProperties, so IsEnhancementToolsAvailable is
        /// re-announced on this path.
        /// </summary>
        private void ActivateUpscale()
        {
            RaisePropertyChanged(nameof(IsUpscaleInstalled));
            UpdateNonGenerativeProperties();

            UpscaleToolViewModel.UpdateIsDiscovered();
            _commonSettings.AddCollapsedExtension(UpscaleToolViewModel.ExtensionName);
            UpscaleToolViewModel.SetIsCollapsed(_collapsedExtensions);
        }

        private void ActivatePanoramaStitching()
        {
            RaisePropertyChanged(nameof(IsPanoramaInstalled));
            UpdateNonGenerativeProperties();

            PanoramaToolViewModel.UpdateIsDiscovered();
            _commonSettings.AddCollapsedExtension(PanoramaToolViewModel.ExtensionName);

            PanoramaToolViewModel.SetIsCollapsed(_collapsedExtensions);
        }

        /// <summary>
        /// On a filter install, each tool refreshes its discovered state, default collapsed entries
        /// are added only if the captured set is empty, and the availability flags are
        /// re-announced.
        /// </summary>
        private void OnFiltersInstalled()
        {
            ResetExtensionsState();
            SetCollapsedExtensions();
            
            RaisePropertyChanged(nameof(IsHDRMergeAvailable));
            RaisePropertyChanged(nameof(IsFocusStackingAvailable));
            RaisePropertyChanged(nameof(IsUpscaleAvailable));
            RaisePropertyChanged(nameof(IsEnhancementToolsAvailable));
            RaisePropertyChanged(nameof(IsPanoramaAvailable));
            RaisePropertyChanged(nameof(IsAnyMergeToolsExtensionAvailable));
        }

        /// <summary>
        /// Applies the collapsed set to all five tool view models; called once from the
        /// constructor.
        /// </summary>
        private void SetIsExtensionsCollapsed()
        {
            HdrMergeToolViewModel.SetIsCollapsed(_collapsedExtensions);
            UpscaleToolViewModel.SetIsCollapsed(_collapsedExtensions);
            FocusStackingToolViewModel.SetIsCollapsed(_collapsedExtensions);
            PanoramaToolViewModel.SetIsCollapsed(_collapsedExtensions);
            PhotoRestorationToolViewModel.SetIsCollapsed(_collapsedExtensions);
        }

        /// <summary>
        /// Public, and also invoked from the Unloading handler registered in the constructor; each
        /// tool writes its own expanded state.
        /// </summary>
        public void SaveExtensionsExpandedStates()
        {
            HdrMergeToolViewModel.SaveExtensionExpandedStates();
            UpscaleToolViewModel.SaveExtensionExpandedStates();
            FocusStackingToolViewModel.SaveExtensionExpandedStates();
            PanoramaToolViewModel.SaveExtensionExpandedStates();
            PhotoRestorationToolViewModel.SaveExtensionExpandedStates();
        }

        /// <summary>
        /// Group flags that combine several tools; they are raised whenever any one of those tools
        /// gets installed.
        /// </summary>
        private void UpdateNonGenerativeProperties()
        {
            RaisePropertyChanged(nameof(IsAnyMergeToolsExtensionAvailable));
            RaisePropertyChanged(nameof(IsEnhancementToolsAvailable));
        }

        private void UpdateGenerativeProperties()
        {
            RaisePropertyChanged(nameof(IsShowGenerativeTool));
        }

        /// <summary>
        /// Only asks each tool view model to recompute its discovered state; no collapse settings
        /// change here.
        /// </summary>
        private void ResetExtensionsState()
        {
            HdrMergeToolViewModel.UpdateIsDiscovered();
            FocusStackingToolViewModel.UpdateIsDiscovered();
            UpscaleToolViewModel.UpdateIsDiscovered();
            PanoramaToolViewModel.UpdateIsDiscovered();
            PhotoRestorationToolViewModel.UpdateIsDiscovered();
        }

        /// <summary>
        /// Adds defaults only when the set captured at construction is empty; if it has any entry,
        /// nothing changes. Otherwise each available tool is added to the collapsed list and
        /// applies the set. For example, with only HDR merge and upscale available, just those two
        /// names are added.
        /// </summary>
        private void SetCollapsedExtensions()
        {
            if(_collapsedExtensions.Any()) return;

            if (_extensionsManager.IsHDRMergeAvailable)
            {
                _commonSettings.AddCollapsedExtension(HdrMergeToolViewModel.ExtensionName);
                HdrMergeToolViewModel.SetIsCollapsed(_collapsedExtensions);
            }
        
            if (_extensionsManager.IsFocusStackingAvailable)
            {
                _commonSettings.AddCollapsedExtension(FocusStackingToolViewModel.ExtensionName);
                FocusStackingToolViewModel.SetIsCollapsed(_collapsedExtensions);
            }

            if (_extensionsManager.IsPanoramaAvailable)
            {
                _commonSettings.AddCollapsedExtension(PanoramaToolViewModel.ExtensionName);
                PanoramaToolViewModel.SetIsCollapsed(_collapsedExtensions);
            }

            if (_extensionsManager.IsUpscaleAvailable)
            {
                _commonSettings.AddCollapsedExtension(UpscaleToolViewModel.ExtensionName);
                UpscaleToolViewModel.SetIsCollapsed(_collapsedExtensions);
            }

            if (_extensionsManager.IsPhotoRestorationAvailable)
            {
                _commonSettings.AddCollapsedExtension(PhotoRestorationToolViewModel.ExtensionName);
                PhotoRestorationToolViewModel.SetIsCollapsed(_collapsedExtensions);
            }
        }
    }
}
