/*
 * Drives the panorama dialog for a list of file paths. InitItems builds one selected item per
 * path, then InitDialog either flags a single video file or asks the panorama adapter whether HDR
 * settings apply, and that answer chooses between the pre-screen and an HDR dialog. Navigation
 * service events steer the flow: ContentInitialized opens the video or HDR dialog, DataUpdated
 * refreshes reset state, and Closing either cancels or returns to the pre-screen. The model's
 * PanoramaResult saves the merged image next to a reference item, then raises StackExecuted or
 * StackCancel; freemium attempts are counted only after a successful save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Core.Interfaces;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Localizer.Helpers;
using Common.Settings.Freemium;
using Common.Web.Interfaces;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar.UI.Interfaces;
using Luminar.UI.Models;
using Prism.Commands;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Files.Helpers;
using Luminar.UI.ViewModels.Extensions;
using Unity;

namespace Luminar.UI.ViewModels.Plugin.Extensions
{
    public class PanoramaExtensionViewModel : BasePluginExtensionsViewModel<IPanoramaExtensionItem>, IExtensionViewModel
    {
        private readonly PanoramaModel _panoramaModel;
        private readonly List<string> _paths;
        private readonly IExtensionsManager _extensionsManager;
        private readonly IPanoramaNavigationService _navigationService;
        private readonly IPluginExtensionNavigation _pluginExtensionNavigation;
        private readonly IPanoramaPluginAdapter _panoramaPluginAdapter;
        private readonly IDescriptionInfoProvider descriptionInfoProvider;
        private ExtensionWindowViewModel _panoramaWindowViewModel;

        public ExtensionWindowViewModel PanoramaWindowViewModel
        {
            get => _panoramaWindowViewModel;
            set => SetProperty(ref _panoramaWindowViewModel, value);
        }

        private bool _distortionCorrection;
        private bool _devignette;
        private bool _isPreScreenVisible;
        private bool _isHDRSettingsEnabled;
        private bool _isVideo;
        private bool _isCanReset;

        public bool IsPreScreenVisible
        {
            get => _isPreScreenVisible;
            set => SetProperty(ref _isPreScreenVisible, value);
        }

        public event EventHandler StackExecuted;
        public event EventHandler StackCancel;

        private readonly string _hintText = "To create a panorama, you typically need a series of at least two overlapping photographs of a scene.";
        private readonly string _shadowColor = "#8AF565";

        private ExtensionType _extensionType = ExtensionType.Panorama;

        public string ExtensionName => TranslatorExtension.Translate(_extensionType.GetDescription());

        /// <summary>
        /// Non-freemium users need the panorama extension installed. Freemium users are judged only
        /// by remaining attempts, whatever IsPanoramaAvailable says, so a freemium user with 0
        /// attempts gets false.
        /// </summary>
        public override bool IsExtensionAvailable
        {
            get
            {
                if (_extensionsManager.IsPanoramaAvailable && !IsFreemium)
                {
                    return true;
                }
                if (IsFreemium)
                {
                    return RemainingAttemptsCount > 0;
                }
                return false;
            }
        }

        public override ExtensionType ExtensionType => ExtensionType.Panorama;

        public string ExtensionIconPath => "pack://application:,,,/LuminarAI.UI;component/Resources/panorama.png";

        public bool DistortionCorrection
        {
            get => _distortionCorrection;
            set => SetProperty(ref _distortionCorrection, value);
        }

        public bool Devignette
        {
            get => _devignette;
            set => SetProperty(ref _devignette, value);
        }

        public bool IsHDRSettingsEnabled
        {
            get => _isHDRSettingsEnabled;
            set => SetProperty(ref _isHDRSettingsEnabled, value);
        }

        public bool IsCanReset
        {
            get => _isCanReset;
            set => SetProperty(ref _isCanReset, value);
        }

        /// <summary>
        /// Keeps Items in its existing order, which is path order from InitItems, and returns an
        /// empty list rather than null when Items is not set yet.
        /// </summary>
        public override List<IPanoramaExtensionItem> SortedItems =>
            Items?.ToList() ?? new List<IPanoramaExtensionItem>();

        public Action SelectResult => _panoramaModel.SelectAddedImage;

        public string HintText => TranslatorExtension.Translate(_hintText);

        /// <summary>
        /// True while fewer than two items are selected, which matches the minimum
        /// ApplyExtensionCanExecute requires. If Items is null, the lifted comparison null &lt; 2
        /// is false, so the hint stays hidden.
        /// </summary>
        public bool IsHintVisible => Items?.Where(x => x.IsSelected).Count() < 2;

        private DelegateCommand _resetCommand;
        /// <summary>
        /// Created once on first access; OnDataUpdated re-queries its can-execute whenever the
        /// current navigation view reports new data.
        /// </summary>
        public DelegateCommand ResetCommand => _resetCommand ??= new DelegateCommand(ResetCommandExecute, ResetCommandCanExecute);

        private DelegateCommand _distortionCorrectionCommand;
        public DelegateCommand DistortionCorrectionCommand => _distortionCorrectionCommand ??= new DelegateCommand(DistortionCorrectionCommandExecute);

        private DelegateCommand _devignetteCommand;
        public DelegateCommand DevignetteCommand => _devignetteCommand ??= new DelegateCommand(DevignetteCommandExecute);

        protected override FreemiumFeatures FreemiumType => FreemiumFeatures.PanoramaRemaining;

        /// <summary>
        /// Sizes the window, builds the window view model and subscribes to install, result and
        /// navigation events; those subscriptions drive the rest of the dialog flow. Views are
        /// registered with the container here, before any navigation can use them.
        /// </summary>
        public PanoramaExtensionViewModel(List<string> paths, IExtensionsManager extensionsManager, PanoramaModel panoramaModel,
            IPreviewGetter previewGetter, IPanoramaNavigationService navigationService,
            IPluginExtensionNavigation pluginExtensionNavigation, IPanoramaPluginAdapter panoramaPluginAdapter,
            IExifLoader exifLoader, IFreemiumFeatureHelper freemiumFeatureHelper, IApplicationInfo applicationInfo, IDescriptionInfoProvider descriptionInfoProvider) : base(
            previewGetter,
            exifLoader,
            freemiumFeatureHelper, applicationInfo, descriptionInfoProvider)
        {
            _paths = paths;
            _extensionsManager = extensionsManager;
            _panoramaModel = panoramaModel;
            _navigationService = navigationService;
            _pluginExtensionNavigation = pluginExtensionNavigation;
            _panoramaPluginAdapter = panoramaPluginAdapter;
            this.descriptionInfoProvider = descriptionInfoProvider;
            // Upper limit passed to GetPathsErrorInPlugin when ValidateItems checks the paths.
            _maxCount = 100;
            Width = 1100;
            Height = 632;
            PanoramaWindowViewModel = new ExtensionWindowViewModel(_navigationService, applicationInfo, ExtensionName, ExtensionIconPath, _shadowColor, DescriptionInfo);
            _extensionsManager.PanoramaInstalled += OnPanoramaInstalled;
            _panoramaModel.PanoramaResult += OnPanoramaResult;
            _navigationService.Closing += OnCloseDialog;
            _navigationService.ContentInitialized += NavigationServiceOnContentInitialized;
            _navigationService.DataUpdated += OnDataUpdated;
            IOContainer.Instance.Resolve<IPanoramaViewAssociation>().AssociateViews(PanoramaViews.ViewsDictionary);

            // HDR alignment starts off; GetHDRSettings passes this flag on to the HDR dialog.
            AutoAlignment = false;
        }

        /// <summary>
        /// With 3 selected items, no operation running and the extension available, apply is
        /// enabled; with 1 selected item it never is. A null Items counts as 0.
        /// </summary>
        protected override bool ApplyExtensionCanExecute()
        {
            int imagesCount = Items?.Where(x => x.IsSelected).Count() ?? 0;
            bool result = imagesCount > 1;
            return result && OperationInProgress == false && IsExtensionAvailable;
        }

        /// <summary>
        /// Freemium users with zero or fewer attempts left get the upgrade prompt and nothing else
        /// happens. Otherwise the pre-screen is hidden, and only the selected items' image models
        /// go to the adapter with the three correction settings. The adapter turns them into
        /// parameters for the photos dialog, and the merged image arrives later through the model's
        /// PanoramaResult event.
        /// </summary>
        protected override Task ApplyExtensionCommandExecute()
        {
            if (_freemiumFeatureHelper.IsFreemium)
            {
                var remainingAttemptsCount = _freemiumFeatureHelper.GetRemainingAttemptsCount(FreemiumType);
                if (remainingAttemptsCount <= 0)
                {
                    _freemiumFeatureHelper.ShowUpgrade();
                    return Task.CompletedTask;
                }
            }

            IsPreScreenVisible = false;
            var images = Items.Where(x => x.IsSelected).Select(x => x.ImageModel).ToList();
            PanoramaSettings panoramaSettings = new PanoramaSettings(DistortionCorrection, Devignette, ChromaticAberrationReduction);
            var navigationParams = _panoramaPluginAdapter.GetNavigationParams(images, panoramaSettings);
            _pluginExtensionNavigation.ShowPanoramaPhotosDialog(navigationParams);
            return Task.CompletedTask;
        }

        public void ShowError(string error)
        {
            _panoramaModel.ShowError(error);
        }

        /// <summary>
        /// Does nothing while another operation is in progress. On a validation error it shows the
        /// message, cancels the caller's token source if one was given and runs CancelCommand, and
        /// OperationInProgress stays true. On success it clears the flag and refreshes the file
        /// list.
        /// </summary>
        public void ValidateItems(CancellationTokenSource cancellationTokenSource = null)
        {
            if (OperationInProgress == false)
            {
                OperationInProgress = true;
                var validateError = _panoramaModel.GetPathsErrorInPlugin(_paths, _maxCount);

                if (!string.IsNullOrEmpty(validateError))
                {
                    ShowError(validateError);
                    cancellationTokenSource?.Cancel();
                    CancelCommand?.Execute();
                    return;
                }

                OperationInProgress = false;
                UpdateFilesList();
            }
        }

        /// <summary>
        /// Builds items in the order of _paths with 1-based indexes, so three paths give indexes 1,
        /// 2 and 3, all selected. InitDialog must run after Items is assigned because it hands
        /// Items to the adapter.
        /// </summary>
        public void InitItems()
        {
            ObservableCollection<IPanoramaExtensionItem> reordered = new ObservableCollection<IPanoramaExtensionItem>();
            for (int index = 0; index < _paths.Count; index++)
            {
                string filePath = _paths[index];
                reordered.Add(CreateItemViewModel(filePath, index + 1));
            }

            Items = reordered;
            UpdateFilesList();

            InitDialog();
        }

        /// <summary>
        /// Every item starts selected. Its SelectionUpdated event is wired to OnSelectionUpdated,
        /// so toggling an item refreshes apply state, the list and the hint.
        /// </summary>
        private IPanoramaExtensionItem CreateItemViewModel(string path, int index)
        {
            var itemViewModel = new PanoramaExtensionItemViewModel()
            {
                ImagePath = path,
                Index = index,
                Preview = GetBitmap(path),
                IsSelected = true,
                ImageModel = GetImageFromPath(path)
            };
            itemViewModel.SelectionUpdated += OnSelectionUpdated;
            return itemViewModel;
        }

        /// <summary>
        /// Resets whatever view the navigation service currently shows; when there is none, nothing
        /// happens.
        /// </summary>
        private void ResetCommandExecute()
        {
            var viewModel = _navigationService.CurrentViewModel;
            viewModel?.Reset();
        }

        /// <summary>
        /// Mirrors the current view's IsCanReset into this view model and re-queries ResetCommand
        /// so the button follows it.
        /// </summary>
        private void OnDataUpdated()
        {
            var viewModel = _navigationService.CurrentViewModel;
            if (viewModel != null)
            {
                IsCanReset = viewModel.IsCanReset;
                ResetCommand.RaiseCanExecuteChanged();
            }
        }

        private bool ResetCommandCanExecute()
        {
            return _navigationService.CurrentViewModel != null && _navigationService.CurrentViewModel.IsCanReset;
        }


        /// <summary>
        /// A single video path is flagged and skips adapter initialisation, and
        /// NavigationServiceOnContentInitialized then opens the video dialog. The check needs
        /// exactly one path, so two video files take the photo route. Otherwise the adapter is
        /// initialised with the items and its HDR flag sets the layout: HDR hides the pre-screen,
        /// non-HDR shows it.
        /// </summary>
        private void InitDialog()
        {
            if (_paths.Count == 1 && VideoFileTypes.CheckFileName(_paths[0]))
            {
                _isVideo = true;
                return;
            }
            else
            {
                _isVideo = false;
            }

            _panoramaPluginAdapter.Init(Items);
            IsHDRSettingsEnabled = _panoramaPluginAdapter.IsHDRSettingsEnabled;
            IsPreScreenVisible = !IsHDRSettingsEnabled;
            RaisePropertyChanged(nameof(IsHintVisible));
        }

        /// <summary>
        /// The reference image index comes from the adapter for the selected image's path, which is
        /// null when nothing is selected. The amount is passed as its position in AmountList, not
        /// as the value itself.
        /// </summary>
        private ExtensionHDRSettings GetHDRSettings()
        {
            var referenceImage = _panoramaPluginAdapter.GetDeghostReferenceImageIndex(SelectedImage?.ImagePath);
            int amountIndex = AmountList.IndexOf(SelectedAmount);
            return new ExtensionHDRSettings(GhostReduction, referenceImage, amountIndex, AutoAlignment);
        }

        /// <summary>
        /// Runs once navigation content is ready. Video goes straight to the video dialog, and HDR
        /// sets go to the HDR photos dialog with both panorama and HDR settings. Plain photo sets
        /// open nothing here and wait for the apply command from the pre-screen.
        /// </summary>
        private void NavigationServiceOnContentInitialized()
        {
            if (_isVideo)
            {
                _pluginExtensionNavigation.ShowPanoramaVideoDialog(_paths[0]);
                return;
            }

            if (IsHDRSettingsEnabled)
            {
                var panoramaSettings = new PanoramaSettings(DistortionCorrection, Devignette, ChromaticAberrationReduction);
                var navigationParams = _panoramaPluginAdapter.GetNavigationParams(panoramaSettings, GetHDRSettings());
                _pluginExtensionNavigation.ShowHDRPanoramaPhotosDialog(navigationParams);
            }
        }

        private void OnSelectionUpdated()
        {
            ApplyExtension?.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(SortedItems));
            UpdateFilesList();
            RaisePropertyChanged(nameof(IsHintVisible));
        }

        /// <summary>
        /// After the extension is installed, availability and apply state are refreshed and the
        /// paths are validated again, without a cancellation token source.
        /// </summary>
        private void OnPanoramaInstalled()
        {
            RaisePropertyChanged(nameof(IsExtensionAvailable));
            ApplyExtension?.RaiseCanExecuteChanged();
            ValidateItems();
        }

        /// <summary>
        /// Defaults to the selected image. In HDR mode a non-empty reference path from the adapter
        /// wins instead, and the result is null if no item has that path.
        /// </summary>
        protected override IPanoramaExtensionItem GetReferenceItem()
        {
            var referenceItem = SelectedImage;
            if (IsHDRSettingsEnabled && !string.IsNullOrEmpty(_panoramaPluginAdapter.ReferenceImagePath))
            {
                referenceItem = Items.FirstOrDefault(x => x.ImagePath == _panoramaPluginAdapter.ReferenceImagePath);
            }

            return referenceItem;
        }

        /// <summary>
        /// The model receives the exported image, all items (selected or not), and the reference
        /// item's file name and folder as the save location. Success raises StackExecuted and
        /// updates the freemium attempt count. Failure raises StackCancel and clears
        /// OperationInProgress so apply can be enabled again.
        /// </summary>
        private void OnPanoramaResult(IExportImageInfo image)
        {
            IPanoramaExtensionItem referenceItemToSave = GetReferenceItem();

            bool applyResult =
                _panoramaModel.MakeInPluginAsync(
                    image, Items.ToList(),
                    Path.GetFileName(referenceItemToSave.ImagePath),
                    Path.GetDirectoryName(referenceItemToSave.ImagePath)).Result;
            if (applyResult)
            {
                IsApplying = false;
                StackExecuted?.Invoke(this, EventArgs.Empty);
                if (_freemiumFeatureHelper.IsFreemium)
                {
                    _freemiumFeatureHelper.ChangeAttemptsCount(FreemiumType);
                }
            }
            else
            {
                IsApplying = false;
                StackCancel?.Invoke(this, EventArgs.Empty);
                OperationInProgress = false;
                ApplyExtension.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Video and HDR flows have no pre-screen to return to, so closing cancels the whole
        /// extension. The plain flow brings the pre-screen back and closes only the photos dialog.
        /// </summary>
        private void OnCloseDialog()
        {
            if (_isVideo || IsHDRSettingsEnabled)
            {
                CancelCommand?.Execute();
                return;
            }

            IsPreScreenVisible = true;
            _pluginExtensionNavigation.CloseDialog();
        }

        private void DevignetteCommandExecute()
        {

        }

        private void DistortionCorrectionCommandExecute()
        {

        }
    }
}
