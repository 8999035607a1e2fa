/*
 * Hosts a single extension dialog. On its first call, SetMode builds the view model for the
 * requested extension type from the shared services and loads its items. On every call it
 * refreshes availability and validates the items when the extension is available. Install events
 * for focus stacking, HDR merge, upscale and panorama all lead to the same availability refresh,
 * and the buy command publishes a ShowUpgrade event through the event aggregator.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Events.LicenseEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.MVVM;
using Common.Web.Interfaces;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Interfaces;
using Luminar.UI.Interfaces;
using Prism.Commands;
using Prism.Events;
using System.Collections.Generic;
using System.Threading;

namespace Luminar.UI.ViewModels.Plugin.Extensions
{
    public class PluginExtensionViewModel : ObservableItem
    {
        private readonly IExtensionsManager _extensionsManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly UpscaleModel _upscaleModel;
        private readonly FocusStackingModel _focusStackingModel;
        private readonly HdrMergeModel _hdrMergeModel;
        private readonly PanoramaModel _panoramaModel;
        private readonly IExifLoader _exifLoader;
        private readonly IPreviewGetter _previewGetter;
        private readonly IPanoramaNavigationService _navigationService;
        private readonly IPanoramaPluginAdapter _panoramaPluginAdapter;
        private readonly IFreemiumFeatureHelper _freemiumFeatureHelper;
        private readonly IPluginExtensionNavigation _pluginExtensionNavigation;
        private readonly IPathsProvider _pathsProvider;
        private readonly IApplicationInfo _applicationInfo;
        private readonly IDescriptionInfoProvider _descriptionInfoProvider;
        private IExtensionViewModel _extensionViewModel;

        public IExtensionViewModel ExtensionViewModel { get => _extensionViewModel;
            set => SetProperty(ref _extensionViewModel, value);
        }

        /// <summary>
        /// False until a view model exists, for example before SetMode runs or when the switch does
        /// not handle the requested type.
        /// </summary>
        public bool IsExtensionAvailable => ExtensionViewModel?.IsExtensionAvailable ?? false;
        public string ExtensionIconPath => ExtensionViewModel?.ExtensionIconPath;

        private DelegateCommand _buyExtensionCommand;
        public DelegateCommand BuyExtensionCommand => _buyExtensionCommand ??= new DelegateCommand(BuyExtensionCommandExecute);

        /// <summary>
        /// Guards SetMode so the extension view model and its items are built only once; later
        /// calls only refresh availability and validate.
        /// </summary>
        private bool _isInited;

        /// <summary>
        /// Only stores services and subscribes to the four install events; no extension view model
        /// exists until SetMode runs.
        /// </summary>
        public PluginExtensionViewModel(IExtensionsManager extensionsManager, IEventAggregator eventAggregator, UpscaleModel upscaleModel, FocusStackingModel focusStackingModel, HdrMergeModel hdrMergeModel, PanoramaModel panoramaModel, IExifLoader exifLoader, IPreviewGetter previewGetter, IPanoramaNavigationService navigationService, IPluginExtensionNavigation pluginExtensionNavigation, IPanoramaPluginAdapter panoramaPluginAdapter, IFreemiumFeatureHelper freemiumFeatureHelper, IPathsProvider pathsProvider, IApplicationInfo applicationInfo, IDescriptionInfoProvider descriptionInfoProvider)
        {
            _extensionsManager = extensionsManager;
            _eventAggregator = eventAggregator;
            _upscaleModel = upscaleModel;
            _pluginExtensionNavigation = pluginExtensionNavigation;
            _focusStackingModel = focusStackingModel;
            _hdrMergeModel = hdrMergeModel;
            _panoramaModel = panoramaModel;
            _navigationService = navigationService;
            _exifLoader = exifLoader;
            _previewGetter = previewGetter;
            _panoramaPluginAdapter = panoramaPluginAdapter;
            _freemiumFeatureHelper = freemiumFeatureHelper;
            _pathsProvider = pathsProvider;
            _applicationInfo = applicationInfo;
            _descriptionInfoProvider = descriptionInfoProvider;
            _extensionsManager.HDRMergeInstalled += UpdateExtensionAvailability;
            _extensionsManager.FocusStackingInstalled += UpdateExtensionAvailability;
            _extensionsManager.UpscaleInstalled += UpdateExtensionAvailability;
            _extensionsManager.PanoramaInstalled += UpdateExtensionAvailability;
        }

        /// <summary>
        /// Once initialised, the type and args of later calls are ignored, and only the
        /// cancellation token source still reaches ValidateItems. For a type outside the four
        /// cases, ExtensionViewModel stays null and the null-conditional calls below do nothing.
        /// </summary>
        public void SetMode(ExtensionType type, List<string> args, CancellationTokenSource cancellationTokenSource)
        {
            if (_isInited == false)
            {
                _isInited = true;
                switch (type)
                {
                    case ExtensionType.FocusStacking:
                        ExtensionViewModel = new FocusStackingExtensionViewModel(args, _extensionsManager,
                            _focusStackingModel, _previewGetter, _exifLoader, _freemiumFeatureHelper,
                            _applicationInfo, _descriptionInfoProvider);
                        break;
                    case ExtensionType.HdrMerge:
                        ExtensionViewModel = new HdrMergeExtensionViewModel(args, _extensionsManager, _hdrMergeModel,
                            _previewGetter, _exifLoader, _freemiumFeatureHelper, _applicationInfo, _descriptionInfoProvider);
                        break;
                    case ExtensionType.Upscale:
                        ExtensionViewModel = new UpscaleExtensionViewModel(args, _extensionsManager, _upscaleModel,
                            _exifLoader, _previewGetter,_freemiumFeatureHelper, _applicationInfo, _descriptionInfoProvider);
                        break;
                    case ExtensionType.Panorama:
                        ExtensionViewModel = new PanoramaExtensionViewModel(args, _extensionsManager, _panoramaModel,
                            _previewGetter, _navigationService, _pluginExtensionNavigation, _panoramaPluginAdapter,
                            _exifLoader, _freemiumFeatureHelper,_applicationInfo, _descriptionInfoProvider);
                        break;
                }
                // ExtensionIconPath is read through ExtensionViewModel, so it gets its own
                // notification after the new view model is assigned.
                RaisePropertyChanged(nameof(ExtensionIconPath));
                // Items are loaded right after creation, before availability is refreshed, so
                // validation below sees a populated list.
                ExtensionViewModel?.InitItems();
            }

            UpdateExtensionAvailability();

            // Items are validated only when the extension is available. An uninstalled extension
            // waits for an install event; for panorama, that event also triggers its own
            // validation.
            if (IsExtensionAvailable)
            {
                ExtensionViewModel?.ValidateItems(cancellationTokenSource);
            }
        }

        private void BuyExtensionCommandExecute()
        {
            _eventAggregator.GetEvent<ShowUpgrade>().Publish();
        }

        /// <summary>
        /// Lets the current view model recompute its availability first, then notifies bindings of
        /// the IsExtensionAvailable value derived from it.
        /// </summary>
        private void UpdateExtensionAvailability()
        {
            ExtensionViewModel?.UpdateExtensionAvailability();
            RaisePropertyChanged(nameof(IsExtensionAvailable));
        }
    }
}
