/*
 * Drives the panorama stitching panel. It gathers the images multiselected in the gallery into
 * Items, as either several photos or a single video, and opens a modal stitching window for them.
 * AddItems fills the panel: it compares the selection with the current Items, can ask in a message
 * box whether to replace photos with a video or the reverse, and then validates and adds the
 * images. ApplyExtensionCommandExecute checks the freemium attempt count and missing files, hands
 * Items to PanoramaModel, and blocks in ShowDialog until the window closes. When the model reports
 * a result, the panel flags are reset and PanoramaExecuted is raised. The toggle handlers at the
 * end only send analytics with the current setting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Common.Core.Interfaces;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels.Dialogs;
using Common.Infrastructure.Enums.Dialogs;
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.Settings.Freemium;
using Common.Settings.FeaturesDiscoverability;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.UI.Interfaces;
using Luminar.UI.Models;
using Prism.Commands;
using Prism.Events;
using Unity;
using Luminar5.UI.Models.Navigation;
using Luminar5.UI.Models.Panorama;
using Luminar5.UI.Views.RightPanel.Library;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Panorama
{
    /// <summary>
    /// Items holds IBracketExtensionItem entries built as PanoramaItemViewModel. The fields
    /// _itemsToAdd, _checkItemsResult and _wasCanceled carry state from one AddItems call, through
    /// the replace prompt, to the later OnAllImagesRemoved callback.
    /// </summary>
    public class PanoramaStitchingViewModel : BaseExtensionsViewModel<IBracketExtensionItem>
    {
        /// <summary>
        /// Texts for the replace prompts, passed through Translate() where IsReplaceItems shows
        /// them. The Photos pair is used when the panel holds photos and a video is selected; the
        /// Video pair covers the opposite case.
        /// </summary>
        private const string AlertTitlePhotos = "Replace Photos with Video?";
        private const string AlertDescriptionPhotos = "You can't stitch video with photos, but you can replace your photos with video. Replace now?";
        private const string AlertTitleVideo = "Replace Video with Photos?";
        private const string AlertDescriptionVideo = "You can't stitch photos with video, but you can replace your video with photos. Replace now?";
        private const string ReplaceButtonText = "Replace";
        private const string CancelButtonText = "Cancel";

        /// <summary>
        /// PanoramaExecuted is raised from RemoveAllItems, which runs only after a stitch whose
        /// result exists.
        /// </summary>
        public event EventHandler PanoramaExecuted;
        public event EventHandler PanoramaCancel;

        private readonly string _header;
        private readonly PanoramaModel _panoramaModel;
        private readonly IDialogCreator _dialogCreator;
        private readonly IExifLoader _exifLoader;
        /// <summary>
        /// Created here rather than injected. It supplies the HDR bracket check, the brackets
        /// passed to the HDR view and the deghost reference index.
        /// </summary>
        private readonly PanoramaHDRBracketsModel _bracketsModel;
        private readonly IExtensionsManager _extensionsManager;
        private readonly IPanoramaComposerStorage _composerStorage;
        private readonly IEventAggregator _eventAggregator;
        private readonly IPanoramaNavigationService _panoramaNavigationService;
        private readonly IPathsProvider _pathsProvider;
        private readonly IApplicationInfo _applicationInfo;
        private readonly IDescriptionInfoProvider _descriptionInfoProvider;
        private bool _distortionCorrection;
        private bool _devignette;
        /// <summary>
        /// _itemsToAdd is the pending list kept by RemoveWhileAdding after a confirmed replace and
        /// consumed by OnAllImagesRemoved. _checkItemsResult is the validation message for that
        /// list, which AddItems returns.
        /// </summary>
        private List<IDAMImageModel> _itemsToAdd;
        private string _checkItemsResult;
        private DelegateCommand _distortionCorrectionCommand;
        private DelegateCommand _devignetteCommand;
        private bool _isVideo;
        /// <summary>
        /// Set by IsReplaceItems when the replace prompt is not confirmed, so AddItems adds nothing
        /// for that selection.
        /// </summary>
        private bool _wasCanceled;

        private readonly ExtensionType _extensionType = ExtensionType.Panorama;
        private readonly string _iconPath = "pack://application:,,,/LuminarAI.UI;component/Resources/panorama.png";
        private readonly string _shadowColor = "#8AF565";

        private bool _isHDRSettingsEnabled;
        private bool _isReplaceStart;
        /// <summary>
        /// Cache for GetDescriptionInfo.
        /// </summary>
        private IDescriptionInfo _descritionInfo;

        public PanoramaStitchingViewModel(
            IPreviewGetter previewGetter, 
            PanoramaModel panoramaModel, 
            GalleryManager galleryManager, 
            MainContainer mainContainer, 
            IDialogCreator dialogCreator, 
            IPanoramaViewAssociation viewAssociation, 
            IExifLoader exifLoader, 
            IPanoramaComposerStorage composerStorage, 
            IEventAggregator eventAggregator, 
            IPanoramaNavigationService panoramaNavigationService, 
            IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper, 
            IExtensionsManager extensionsManager, 
            IFreemiumFeatureHelper freemiumFeatureHelper, 
            IPathsProvider pathsProvider,
            IDescriptionInfoProvider descriptionInfoProvider,
            IApplicationInfo applicationInfo)
            : base(previewGetter, galleryManager, mainContainer, featuresDiscoverabilityHelper, freemiumFeatureHelper)
        {
            _composerStorage = composerStorage;
            _eventAggregator = eventAggregator;
            _panoramaNavigationService = panoramaNavigationService;
            _panoramaModel = panoramaModel;
            _dialogCreator = dialogCreator;
            _pathsProvider = pathsProvider;
            _applicationInfo = applicationInfo;
            _descriptionInfoProvider = descriptionInfoProvider;
            // Registers PanoramaViews.ViewsDictionary with the view association before any
            // stitching window is built.
            viewAssociation.AssociateViews(PanoramaViews.ViewsDictionary);
            _header = _extensionType.GetDescription().Translate();
            // Limit passed to GetPathesError whenever a selection is validated.
            _maxCount = 100;
            _type = DiscoverableFeatures.Stitch;
            _exifLoader = exifLoader;
            _bracketsModel = new PanoramaHDRBracketsModel();
            _extensionsManager = extensionsManager;
        }

        public bool IsVideo
        {
            get
            {
                return _isVideo;
            }
            set
            {
                SetProperty(ref _isVideo, value);
            }
        }

        public bool DistortionCorrection
        {
            get { return _distortionCorrection; }
            set { SetProperty(ref _distortionCorrection, value); }
        }

        public bool Devignette
        {
            get { return _devignette; }
            set { SetProperty(ref _devignette, value); }
        }

        /// <summary>
        /// True only with two or more items. When Items is null, the lifted comparison gives false.
        /// </summary>
        public bool IsSettingEnabled => Items?.Count > 1;

        public bool IsReplaceStart
        {
            get
            {
                return _isReplaceStart;
            }
            set
            {
                SetProperty(ref _isReplaceStart, value);
            }
        }

        public bool IsHDRSettingsEnabled
        {
            get 
            {
                return _isHDRSettingsEnabled;
            }
            set 
            {
                SetProperty(ref _isHDRSettingsEnabled, value);
            }
        }

        public override bool IsInstalled => _extensionsManager.IsPanoramaInstalled;

        protected override PreviewSizeEnum PreviewSize => PreviewSizeEnum.PerforomanceShadowSize;

        protected override FreemiumFeatures FreemiumType => FreemiumFeatures.Stitch;

        /// <summary>
        /// Delegate that calls SelectAddedImage on the model. A new delegate is built on each get.
        /// </summary>
        public Action SelectResult => delegate { _panoramaModel.SelectAddedImage(); };

        /// <summary>
        /// Exposes OnAllImagesRemoved, which adds the pending _itemsToAdd once the current items
        /// are gone.
        /// </summary>
        public Action AllImagesRemoved => OnAllImagesRemoved;

        public Action ItemsRemoved { get; set; }

        /// <summary>
        /// A new list copied from Items in their current order, or an empty list when Items is
        /// null. GetReferenceItem and GetImagesNames read this copy.
        /// </summary>
        public List<IBracketExtensionItem> SortedItems => Items?.ToList() ?? new List<IBracketExtensionItem>();

        /// <summary>
        /// Both commands are created on first access and reused afterwards.
        /// </summary>
        public DelegateCommand DistortionCorrectionCommand => _distortionCorrectionCommand ??= new DelegateCommand(DistortionCorrectionCommandExecute);

        public DelegateCommand DevignetteCommand => _devignetteCommand ??= new DelegateCommand(DevignetteCommandExecute);

        protected override bool ApplyExtensionCanExecute()
        {
            // Stitching needs two or more items, or exactly one item that is a video. For example,
            // one photo gives false, while one video or three photos give true as long as no
            // operation is running.
            if (!(Items?.Count > 1 || (Items?.Count == 1 && Items.First().ImageModel.IsVideo)))
                return false;
            return !OperationInProgress;
        }

        protected override Task ApplyExtensionCommandExecute()
        {
            // Freemium users need a remaining attempt. With zero or fewer left, the upgrade prompt
            // is shown and nothing is stitched.
            if (_freemiumFeatureHelper.IsFreemium)
            {
                int remainingAttemptsCount = _freemiumFeatureHelper.GetRemainingAttemptsCount(FreemiumType);
                if (remainingAttemptsCount <= 0)
                {
                    _freemiumFeatureHelper.ShowUpgrade(); 
                    return Task.CompletedTask;
                }
            }

            // The whole stitch is skipped when SelectedImage is null or empty.
            if (!string.IsNullOrEmpty(SelectedImage))
            {              
                // A missing source file stops the stitch before the model is initialized, and the
                // error is shown instead.
                string lostFileError = _panoramaModel.GetLostFileError(Items.Select(x => x.ImageModel).ToList());
                if (!string.IsNullOrEmpty(lostFileError))
                {
                    ShowError(lostFileError);
                    return Task.CompletedTask;
                }

                // Init runs before ShowPanoramaDialog, which blocks until the modal window closes.
                // The composer is then cleaned whether or not a result was made.
                _panoramaModel.Init();
                ShowPanoramaDialog();
                _composerStorage.CleanCurrentComposer();
                // Only a produced result resets the panel flags and counts a freemium attempt. A
                // window closed without a result leaves the items in place.
                if (_panoramaModel.IsResultExists)
                {
                    RemoveAllItems();
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Resets the applying and in-progress flags and refreshes the CanExecute of Apply and
        /// Remove All. It then marks the feature discovered, raises PanoramaExecuted and, for
        /// freemium users, changes the Stitch attempt count.
        /// </summary>
        private void RemoveAllItems()
        {
            IsApplying = false;
            // OperationInProgress is cleared after a successful stitch. Adding and removing are
            // allowed again.
            OperationInProgress = false;
            ApplyExtension.RaiseCanExecuteChanged();
            RemoveAllImagesCommand.RaiseCanExecuteChanged();
            SetIsDiscovered();
            PanoramaExecuted?.Invoke(this, EventArgs.Empty);
            if (_freemiumFeatureHelper.IsFreemium)
            {
                _freemiumFeatureHelper.ChangeAttemptsCount(FreemiumType);
            }
        }

        private void ShowPanoramaDialog()
        {
            // The model gets a copy of Items and a selected item. With GhostReduction this is the
            // reference item picked by SelectedImage, which can be null; otherwise it is the first
            // item.
            if (Items != null && Items.Count > 0)
            {
                _panoramaModel.SetItems(Items.ToList());
                _panoramaModel.SetSelectedItem(GhostReduction ? GetReferenceItem() : Items[0]);
            }

            // ModalWebWindowOpened and ModalWebWindowClosed bracket the blocking dialog call, so
            // Closed is published only after the user has closed the window.
            _eventAggregator.GetEvent<ModalWebWindowOpened>().Publish();

            // A lone video opens the Trim view with the video's path. Any other content goes to
            // the photo views.
            if (Items.Count == 1 && Items.First().ImageModel.IsVideo)
            {
                IBracketExtensionItem videoItem = Items.First();
                ShowPanoramaVideoDialog(videoItem.ImagePath);
            }
            else
            {
                ShowPanoramaPhotosDialog(Items.Select(x => x.ImageModel).ToList());
            }
                
            _eventAggregator.GetEvent<ModalWebWindowClosed>().Publish();
        }

        private void ShowPanoramaVideoDialog(string pathToVideo)
        {
            var descriptionInfo = GetDescriptionInfo();
            var extensionWindow = new ExtensionWindow(
                _header,
                PanoramaViews.Trim,
                pathToVideo,
                _iconPath,
                _shadowColor,
                descriptionInfo,
                _applicationInfo,
                _panoramaNavigationService)
            { Owner = Application.Current.MainWindow };
            // The window is owned by the main window, and ShowDialog blocks the caller until it
            // closes.
            extensionWindow.ShowDialog();
        }

        private void ShowPanoramaPhotosDialog(List<IDAMImageModel> imagesPaths)
        {
            // Resolves the association from IOContainer and registers the views again before the
            // window is built.
            IOContainer.Instance.Resolve<IPanoramaViewAssociation>().AssociateViews(PanoramaViews.ViewsDictionary);
            // The three toggles travel to the window as PanoramaSettings in this order: distortion
            // correction, devignette, chromatic aberration reduction.
            var panoramaSettings = new PanoramaSettings(DistortionCorrection, Devignette, ChromaticAberrationReduction);

            ExtensionWindow extension;
            IDescriptionInfo descriptionInfo = GetDescriptionInfo();
            // With HDR brackets enabled, the window starts at the HDRBrackets view. It receives
            // the brackets from _bracketsModel plus HDR settings, not the imagesPaths list.
            // Otherwise it starts at Projection with the image models.
            if (IsHDRSettingsEnabled)
            {
                var hdrNavigationParams = new NavigationParams(_bracketsModel.Brackets, panoramaSettings, GetHDRSettings());
                extension = new ExtensionWindow(
                    _header,
                    PanoramaViews.HDRBrackets,
                    hdrNavigationParams,
                    _iconPath,
                    _shadowColor,
                    descriptionInfo,
                    _applicationInfo,
                    _panoramaNavigationService);
            }
            else
            {
                var navigationParams = new NavigationParams(imagesPaths, panoramaSettings);
                extension = new ExtensionWindow(
                    _header,
                    PanoramaViews.Projection,
                    navigationParams,
                    _iconPath,
                    _shadowColor,
                    descriptionInfo,
                    _applicationInfo,
                    _panoramaNavigationService);
            }

            extension.Owner = Application.Current.MainWindow;
            extension.ShowDialog();
        }

        private IDescriptionInfo GetDescriptionInfo()
        {
            // The provider is asked on the first call and the answer is cached. If the provider
            // returned null, ??= asks again on the next call.
            return _descritionInfo ??= _descriptionInfoProvider.GetDescriptionInfo(_extensionType);
        }

        private ExtensionHDRSettings GetHDRSettings()
        {
            // The HDR settings carry indices rather than values: the deghost reference index that
            // _bracketsModel gives for SelectedImage, and the position of SelectedAmount in
            // AmountList.
            int referenceIndex = _bracketsModel.GetDeghostReferenceImageIndex(SelectedImage);
            int amountIndex = AmountList.IndexOf(SelectedAmount);
            return new ExtensionHDRSettings(GhostReduction, referenceIndex, amountIndex, AutoAlignment);
        }

        /// <summary>
        /// Добавляет Items согласно состоянию галереи. Удаляет предыдущие Items.
        /// </summary>
        /// <returns>Строка с ошибкой. В случае успеха - пустая строка.</returns>
        public string AddItems()
        {
            // Pending state from an earlier call is cleared first, so a previously confirmed
            // replace does not carry over into this selection.
            _itemsToAdd = null;
            _checkItemsResult = string.Empty;
            ObservableCollection<IBracketExtensionItem> tempList = Items ?? new ObservableCollection<IBracketExtensionItem>();
            string result = string.Empty;
            if (OperationsAllowed && !OperationInProgress)
            {
                List<IDAMImageModel> itemsForAdd = TryGetNewItems();
                // A selection is ignored when it is empty or has the same count as the current
                // items. For example, with 3 items and 3 selected images, nothing is added and the
                // result is empty.
                if (itemsForAdd != null && itemsForAdd.Count > 0 && itemsForAdd.Count != tempList.Count)
                {
                    // IsNeedTryToAddItems returns false both after a confirmed replace and after
                    // the one-video error. Only the replace case leaves a validation message in
                    // _checkItemsResult; otherwise the returned result is empty.
                    if (IsNeedTryToAddItems(itemsForAdd))
                    {
                        // An unconfirmed replace prompt leaves _wasCanceled true, so nothing is
                        // validated or added.
                        if (!_wasCanceled)
                        {
                            // The whole selection is checked for path errors and the _maxCount
                            // limit. A non-empty message is returned, and nothing is added.
                            result = _panoramaModel.GetPathesError(itemsForAdd, _maxCount);
                            if (string.IsNullOrEmpty(result))
                            {
                                TryAddItems(itemsForAdd);
                            }
                        }                       
                    }
                    else
                    {
                        result = _checkItemsResult;
                    }
                }
            }

            return result;
        }

        public void ShowError(string error)
        {
            _panoramaModel.ShowError(error);
        }

        protected override IEnumerable<string> GetImagesNames()
        {
            List<string> names = new List<string>();
            // Names are file names without extension, in Items order. For example, a path ending
            // in IMG_01.jpg gives IMG_01.
            SortedItems.ForEach(x => names.Add(Path.GetFileNameWithoutExtension(x.ImagePath)));
            return names;
        }

        protected override void RemoveAllImagesExecute()
        {
            // Clearing is refused while operations are disallowed or one is in progress. Otherwise
            // the removed names go to analytics and IsSettingsChecked is reset.
            if (OperationsAllowed && !OperationInProgress)
            {
                List<string> namesList = RemoveImages();
                ItemsRemoved?.Invoke();
                IsSettingsChecked = false;
                Analytics.Send(AnalyticsEventsEnum.PanoramaCleanBatchClicked, namesList);
            }
        }

        private void OnAllImagesRemoved()
        {
            // Runs only when a pending list exists and still passes GetPathesError. The list is
            // cleared after adding, so a later removal cannot add it twice.
            if (OperationsAllowed && !OperationInProgress && _itemsToAdd != null && string.IsNullOrEmpty(_panoramaModel.GetPathesError(_itemsToAdd, _maxCount)))
            {
                TryAddItems(_itemsToAdd);
                _itemsToAdd = null;
            }
        }

        private void TryAddItems(List<IDAMImageModel> items)
        {
            // Items is filled in place when it exists. When it is null, a new collection is filled
            // and assigned below.
            ObservableCollection<IBracketExtensionItem> tempList = Items ?? new ObservableCollection<IBracketExtensionItem>();
            var imagesIdsList = new List<string>();
            if (items != null && items.Count > 0)
            {
                OperationInProgress = true;
                foreach (IDAMImageModel item in items)
                {
                    // An image whose model is already in the list, compared by reference, is
                    // skipped. Because tempList grows inside the loop, a duplicate within the
                    // selection is also added only once.
                    if ((tempList.Where(x => x.ImageModel == item)).FirstOrDefault() == null)
                    {
                        var panoramaItem = CreatePanoramaModelItemViewModel(item);
                        tempList.Add(panoramaItem);
                        // EXIF is read for each newly added item, and its database Guid is
                        // collected for the PanoramaFilesAdded analytics event.
                        panoramaItem.ExifData = _exifLoader.ReadBatchExif(panoramaItem.ImagePath);
                        imagesIdsList.Add(item.DBImage.Guid);
                    }
                        
                }

                ApplyExtension.RaiseCanExecuteChanged();
                Analytics.Send(AnalyticsEventsEnum.PanoramaFilesAdded, imagesIdsList);
                Items = tempList;
                // IsVideo is true only when the panel holds exactly one item and that item is a
                // video.
                if (Items.Count == 1 && Items.First().ImageModel.IsVideo)
                {
                    IsVideo = true;
                }
                else
                {
                    IsVideo = false;
                }

                RaisePropertyChanged(nameof(IsSettingEnabled));
            }
        }

        protected override async void CheckEnabling()
        {
            // HDR settings need at least two items plus the conditions checked by _bracketsModel.
            // With zero or one item they are switched off.
            if (Items != null && Items.Count > 1)
            {
                IsHDRSettingsEnabled = _bracketsModel.IsHDRBracketsWithConditions(Items);
            }
            else
            {
                IsHDRSettingsEnabled = false;
            }

            RaisePropertyChanged(nameof(IsSettingEnabled));
            RemoveAllImagesCommand.RaiseCanExecuteChanged();
            await Task.CompletedTask;
        }

        private bool IsNeedTryToAddItems(List<IDAMImageModel> items)
        {
            // Compares the current panel content with the whole gallery multiselection, not only
            // the new items passed in.
            List<IDAMImageModel> allItems = _galleryManager.GetMultiselectedImageModels().ToList();
            ObservableCollection<IBracketExtensionItem> tempList = Items ?? new ObservableCollection<IBracketExtensionItem>();

            bool isNeedTryAddItems = true;
            _wasCanceled = false;

            // When the panel holds a video, selecting any photo prompts to replace the video.
            // Selecting only videos shows the one-video error and adds nothing, with no error when
            // the single selected video is the one already in the panel.
            if (tempList.Any(x => x.ImageModel.IsVideo)) // The first one is a video
            {
                if (allItems.Any(x => !x.IsVideo))
                {
                    isNeedTryAddItems = !IsReplaceItems(AlertTitleVideo.Translate(), AlertDescriptionVideo.Translate(), items);
                }
                else
                {
                    if (!(Items?.Count == 1 && allItems.Count == 1 && Items.First().ImageModel == allItems.First()))
                        ShowError("Please add no more than 1 video.".Translate());

                    isNeedTryAddItems = false;
                }
            }
            // When the panel holds photos and exactly one image is selected, a video selection
            // prompts to replace the photos. With more than one selected image, no prompt is shown
            // here.
            if (tempList.Any(x => !x.ImageModel.IsVideo) && allItems.Count == 1) // Photos, one selected
            {
                if (allItems.Any(x => x.IsVideo))
                {
                    isNeedTryAddItems = !IsReplaceItems(AlertTitlePhotos.Translate(), AlertDescriptionPhotos.Translate(), items);
                }
            }

            // True means the caller should go on validating and adding. A confirmed replace
            // returns false, because the replace path handles adding itself.
            return isNeedTryAddItems;
        }

        /// <summary>
        /// Вернуть true, если заменить Items и установить новые.
        /// </summary>
        private bool IsReplaceItems(string title, string description, List<IDAMImageModel> items)
        {
            // DropError is published before the prompt, and IsReplaceStart stays true while the
            // modal message box is open.
            EventContainer.EventInstance.EventAggregator.GetEvent<DropError>().Publish();
            IsReplaceStart = true;
            var messageBoxInfo = new MessageBoxInfo(title, description)
            {
                Buttons = CustomMessageBoxButton.OKCancel,
                YesButtonText = ReplaceButtonText.Translate(),
                NoButtonText = CancelButtonText.Translate(),
            };
            var result = _dialogCreator.CustomMessageBox.ShowDialog(messageBoxInfo);
            // OK removes the current items and queues the new ones. Any other answer is recorded
            // as a cancel.
            if (result.HasFlag(DialogResult.OK))
            {
                RemoveWhileAdding(items);
            }

            _wasCanceled = !result.HasFlag(DialogResult.OK);
            IsReplaceStart = false;
            return result.HasFlag(DialogResult.OK);
        }

        private void RemoveWhileAdding(List<IDAMImageModel> items)
        {
            ObservableCollection<IBracketExtensionItem> tempList = Items ?? new ObservableCollection<IBracketExtensionItem>();
            // Models already in the panel are removed from the caller's own list, which is the
            // list AddItems holds, so only new images stay pending.
            foreach (var item in tempList)
            {
                items.Remove(item.ImageModel);
            }

            _itemsToAdd = items;
            // The current items are removed only when the pending list is valid. On an error the
            // panel stays as it was, and AddItems returns this message.
            _checkItemsResult = _panoramaModel.GetPathesError(items, _maxCount);
            if (string.IsNullOrEmpty(_checkItemsResult))
            {
                RemoveImages();
            }
        }

        private PanoramaItemViewModel CreatePanoramaModelItemViewModel(IDAMImageModel imageModel)
        {
            // The item carries the image path, a preview and the model itself. EXIF is filled in
            // later by TryAddItems.
            return new PanoramaItemViewModel
            {
                ImagePath = imageModel.GetImagePath(),
                Preview = GetImagePreview(imageModel, true),
                ImageModel = imageModel,
            };
        }

        private IBracketExtensionItem GetReferenceItem()
        {
            List<IBracketExtensionItem> sorted = SortedItems;
            IBracketExtensionItem result = null;
            // The position of SelectedImage in ImagesNameList is used as the position in
            // SortedItems, so the two are expected to share an order. For example, names a, b, c
            // with SelectedImage b pick the second item. A missing name, a null list or an
            // out-of-range index gives null.
            int? index = ImagesNameList?.IndexOf(SelectedImage);
            if (index != null && index >= 0 && index < sorted.Count)
            {
                result = sorted[index.Value];
            }

            return result;
        }

        private void DevignetteCommandExecute()
        {
            // Each toggle handler only reports the current value as On or Off to analytics. The
            // setting itself is read later, when the stitching window is built.
            Analytics.Send(AnalyticsEventsEnum.PanoramaDevignetteClicked, Devignette ? "On" : "Off");
        }

        private void DistortionCorrectionCommandExecute()
        {
            Analytics.Send(AnalyticsEventsEnum.PanoramaDistortionCorrectionClicked, DistortionCorrection ? "On" : "Off");
        }

        protected override void SettingCommandExecute()
        {
            Analytics.Send(AnalyticsEventsEnum.PanoramaSettingsClicked);
        }

        protected override void GhostReductionCommandExecute()
        {
            Analytics.Send(AnalyticsEventsEnum.PanoramaGhostReductionToggled, GhostReduction ? "On" : "Off");
        }

        protected override void ChromaticAberrationReductionCommandExecute()
        {
            Analytics.Send(AnalyticsEventsEnum.PanoramaChromaticAberrationToggled, ChromaticAberrationReduction ? "On" : "Off");
        }

        protected override void AmountChangedCommandExecute()
        {
            Analytics.Send(AnalyticsEventsEnum.PanoramaAmountChanged, GetSelectAmountForAnalytics());
        }

        protected override void AutoAlignmentCommandExecute()
        {
            Analytics.Send(AnalyticsEventsEnum.PanoramaAutoAlignmentToggled, AutoAlignment ? "On" : "Off");
        }
    }
}
