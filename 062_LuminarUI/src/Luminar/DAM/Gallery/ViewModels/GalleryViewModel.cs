/*
 * Runs the gallery view: it builds a GalleryModel, then size, navigation and header view models
 * around it, and binds them to the image collection of whichever catalog container is current.
 * Model updates go to Sizes.ScheduleSizesRecalculation, and the SizesRecalculated event that
 * follows lays out rows and applies adds, removals or full replacements to Images on the
 * dispatcher, then restores the current item. Selection changes raised by Images leave unrelated
 * modules, open the image in Editor or BatchProcessing, sync navigation and set the window
 * background preview. Container handlers are shared state tracked through _currentContainer: every
 * catalog, cloud catalog or node switch unsubscribes the old container before subscribing the new
 * one.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Mediators;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.ImageProcessing;
using Common.MVVM;
using Common.Settings;
using Common.Infrastructure.Events;
using Luminar.DAM.Core.Collections;
using Luminar.DAM.Gallery.MenuItems.GalleryHeader.Filtering;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Settings;
using Common.UI.Interfaces;
using Common.Infrastructure.MenuItems;
using IStateSettings = Luminar.DAM.Core.Interfaces.IDAMStateSettings;
using SydalinContainer = Luminar.DAM.Core.Containers.LuminarContainer;
using Luminar.DAM.Gallery.Models;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Gallery;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Gallery.Events;
using Luminar.DAM.Gallery.Helpers;
using Luminar.DAM.Gallery.Interfaces;
using Luminar.UI.Models;
using Luminar.UI.ViewModels.BottomPanel;
using Prism.Commands;
using Prism.Events;
using Common.Web.Interfaces;
using Common.Web.Licensing;

namespace Luminar.DAM.Gallery.ViewModels
{
    /// <summary>
    /// View model behind the gallery; the INavigateAware calls are passed to the model, and on
    /// arrival the view is asked to scroll the selected item into view.
    /// </summary>
    public class GalleryViewModel : ObservableItem, INavigateAware
    {
        /// <summary>
        /// Threshold for a replace caused by a node switch: with 2500 sorted images and
        /// AnimateReplaceImagesCommand set, the replace is deferred to the animation; with 2000 or
        /// fewer it is applied at once.
        /// </summary>
        private const int MaxImagesWithoutAnimationReplace = 2000;
        private readonly IDispatcher _dispatcher;
        private readonly GalleryManager _galleryManager;
        private readonly ICommonCommandMediatorContainer _commandMediator;
        private readonly INavigationManager _navigationManager;
        private readonly IWindowBackgroundChanger _windowBackgroundChanger;
        private readonly IInstrumentCollapser _instrumentCollapser;
        private readonly MainContainer _mainContainer;
        private readonly GalleryModel _model;
        /// <summary>
        /// Holds the lazy iterator, not a list, so each enumeration reads the selection again.
        /// </summary>
        private IEnumerable<IDAMImageModel> _draggedImages;

        private PreferredItemViewTypeEnum _preferredItemViewType;
        private List<GalleryImagesRowViewModel> _imagesRows;
        private IReadOnlyCollection<IDAMImageModel> _imagesListToDrop;
        /// <summary>
        /// Set by the collection's UserSelectedImage event and consumed once by SelectImage;
        /// cleared again on every node change.
        /// </summary>
        private bool _isImageSelectedByUser;
        /// <summary>
        /// True while ImagesOnCurrentImageChanged runs; ChangeCollection skips SelectImage during
        /// that time.
        /// </summary>
        private bool _isImageChanging;
        /// <summary>
        /// The item whose PropertyChanged is hooked so that preview updates reach the window
        /// background.
        /// </summary>
        private IGalleryImageViewModel _selectedItem;
        private GalleryHeaderViewModel _headerViewModel;
        private GalleryNavigationViewModel _navigation;
        private GalleryImagesCollection _images;
        /// <summary>
        /// _argsNew, _rowsOffsets and _newItemsForReplace are kept from the last UpdateUIAsync so
        /// that DoReplace can finish a deferred replace later.
        /// </summary>
        private SizesRecalculatedArgs _argsNew;
        private double[] _rowsOffsets;
        private IEnumerable<GalleryImageViewModel> _newItemsForReplace;
        private bool _isTutorialAvailable = true;
        /// <summary>
        /// Node that was on screen at the last layout; a different node on a Replace or UpdateAll
        /// marks a switch, which scrolls to the selection instead of keeping the offset.
        /// </summary>
        private CatalogNodeModel _lastShowedNodeModel;
        private GallerySizesViewModel _sizes;
        private bool _isDragging;
        private bool _isDragEnabled;
        private bool _isCurrentNodeSydalinMobile;
        private SydalinContainer _currentContainer;
        private DelegateCommand _replaceImagesCommand;

        public GalleryImagesCollection Images
        {
            get => _images;
            set => SetProperty(ref _images, value);
        }

        public GalleryHeaderViewModel HeaderViewModel
        {
            get => _headerViewModel;
            set => SetProperty(ref _headerViewModel, value);
        }

        public GalleryNavigationViewModel Navigation
        {
            get => _navigation;
            set => SetProperty(ref _navigation, value);
        }

        public GallerySizesViewModel Sizes
        {
            get => _sizes;
            set => SetProperty(ref _sizes, value);
        }

        public List<GalleryImagesRowViewModel> ImagesRows
        {
            get => _imagesRows;
            set => SetProperty(ref _imagesRows, value);
        }

        public IReadOnlyCollection<IDAMImageModel> ImagesListToDrop
        {
            get => _imagesListToDrop;
            set
            {
                // Equals decides whether a change is raised, so an equal value sets nothing and
                // notifies nobody.
                if (!Equals(_imagesListToDrop, value))
                {
                    _imagesListToDrop = value;
                    RaisePropertyChanged(nameof(ImagesListToDrop));
                }
            }
        }

        /// <summary>
        /// Created on first use; it finishes a replace that UpdateUIAsync handed to
        /// AnimateReplaceImagesCommand, using the stored args and items.
        /// </summary>
        public DelegateCommand ReplaceImagesCommand =>
            _replaceImagesCommand ??= new DelegateCommand(DoReplace);

        /// <summary>
        /// Assigned from outside; while it is null, even large replaces are applied directly.
        /// </summary>
        public Func<Task> AnimateReplaceImagesCommand { get; set; }

        public PreferredItemViewTypeEnum PreferredItemViewType
        {
            get => _preferredItemViewType;
            set => SetProperty(ref _preferredItemViewType, value);
        }

        /// <summary>
        /// Computed, so it raises no change by itself; the update paths call RaisePropertyChanged
        /// for it by hand.
        /// </summary>
        public bool HasItems => Images != null && Images.HasItems();

        public bool IsTutorialAvailable
        {
            get { return _isTutorialAvailable; }
            private set { SetProperty(ref _isTutorialAvailable, value); }
        }

        public bool IsDragging
        {
            get { return _isDragging; }
            set { SetProperty(ref _isDragging, value); }
        }

        public bool IsDragEnabled
        {
            get { return _isDragEnabled; }
            set { SetProperty(ref _isDragEnabled, value); }
        }

        public bool IsCurrentNodeSydalinMobile
        {
            get { return _isCurrentNodeSydalinMobile; }
            set { SetProperty(ref _isCurrentNodeSydalinMobile, value); }
        }

        public DelegateCommand<List<string>> OpenDraggedImagesCommand { get; set; }

        /// <summary>
        /// Assigned from outside and called after the model has navigated to the gallery.
        /// </summary>
        public Action ScrollIntoViewSelectItem { get; set; }
        /// <summary>
        /// Order matters here: the model must exist before the Sizes delegate can run, Sizes before
        /// Navigation, which takes it, and Navigation and HeaderViewModel before
        /// SubscribeContainerEvents, which hands both the container's collection. Init runs last to
        /// apply the saved height and view type.
        /// </summary>
        public GalleryViewModel(IContextMenuItemsFactory menuItemsFactory,
                                MainContainer mainContainer,
                                IDispatcher dispatcher,
                                IRawJpgPairManager rawJpgPairManager,
                                GalleryManager galleryManager,
                                IDAMSettings damSettings,
                                IStateSettings settings,
                                IEventMediatorContainer mediatorContainer,
                                IFilterMenuItemsCollection filterSettingsMenuItems,
                                IDateIntervalFormatter dateIntervalFormatter,
                                IEventAggregator eventAggregator,
                                INavigationManager navigationManager,
                                IRightPanelNavigationModel rightPanelNavigationModel,
                                IPluginManager pluginManager,
                                IPluginHelper pluginHelper,
                                IWindowBackgroundChanger windowBackgroundChanger,
                                ILicenseChecker licenseChecker,
                                PreferredItemHeightManager preferredItemHeightManager,
                                IImageComposerStorage imageComposerStorage, ICommonSettings commonSettings,
                                IGenerativeToolsNavigator generativeToolsNavigator,
                                IExtensionsManager extensionsManager,
                                IFilterMenuItemsCollection filterMenuItems,
                                IInstrumentCollapser instrumentCollapser,
                                IWebPagesManager webPagesManager,
                                IOnlineUrls onlineUrls,
                                IPathsProvider pathsProvider,
                                ILongProcessingManager processingManager)
        {
            _galleryManager = galleryManager;
            _mainContainer = mainContainer;
            // The dispatcher is the only dependency checked for null, since every collection
            // change is marshalled through it.
            _dispatcher = dispatcher.OrThrowIfNull(nameof(dispatcher));
            _navigationManager = navigationManager;
            _windowBackgroundChanger = windowBackgroundChanger;
            _instrumentCollapser = instrumentCollapser;

            _model =
                   new GalleryModel(galleryManager, mainContainer, menuItemsFactory, rawJpgPairManager,
                                    damSettings, eventAggregator, navigationManager,
                                    pluginHelper, preferredItemHeightManager, imageComposerStorage,
                                    generativeToolsNavigator, filterMenuItems, dispatcher, rightPanelNavigationModel);

            // Sizes gets a delegate rather than a list, so it reads the model's sorted images at
            // each recalculation.
            Sizes = new GallerySizesViewModel(()=>_model.GetSortedImages());

            _imagesRows = new List<GalleryImagesRowViewModel>();
            // Navigation shares the same row list that ChangeCollection clears and refills in
            // place, so it sees new rows without being told; its image collection starts null and
            // is set on the first container subscription.
            Navigation = new GalleryNavigationViewModel(null, _imagesRows, Sizes);

            Sizes.SizesRecalculated += OnSizesRecalculated;
            _model.ImagesUpdated += OnImagesUpdated;
            _model.IsCacheMultiSelection += OnIsCacheMultiSelection;
            _model.PreferredItemHeightChanged += OnPreferredItemHeightChanged;
            _model.PreferredItemViewTypeChanged += OnPreferredItemViewTypeChanged;

            // These move requests go to Navigation once for the whole lifetime, whatever container
            // is bound.
            galleryManager.NextImageSelected += Navigation.OnMoveRightRequested;
            galleryManager.PreviousImageSelected += Navigation.OnMoveLeftRequested;
            galleryManager.UpperImageSelected += Navigation.OnMoveUpRequested;
            galleryManager.LowerImageSelected += Navigation.OnMoveDownRequested;
            galleryManager.FirstInRowImageSelected += Navigation.OnMoveFirstInRowRequested;
            galleryManager.LastInRowImageSelected += Navigation.OnMoveLastInRowRequested;
            galleryManager.FirstImageSelected += Navigation.OnMoveFirstRequested;
            galleryManager.LastImageSelected += Navigation.OnMoveLastRequested;
            galleryManager.PageUpImageSelected += Navigation.OnMovePageUpRequested;
            galleryManager.PageDownImageSelected += Navigation.OnMovePageDownRequested;
            HeaderViewModel = new GalleryHeaderViewModel(rawJpgPairManager, _model, null, mediatorContainer,
                                                         filterSettingsMenuItems, dateIntervalFormatter);
            // Lite mode hides the tutorial; any other state shows it.
            licenseChecker.IsLiteVersionChanged += OnIsLiteVersionChanged;
            _commandMediator = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();

            OpenDraggedImagesCommand = CommandMediatorContainer.Instance
                                                               .GetMediator<IDAMCommandMediatorContainer>()
                                                               .DamFilesCommands.OpenDraggedImages.ToDelegateCommand();
            // CatalogChangingStarted drops the old container's handlers; CatalogChanged binds the
            // new current one.
            _mainContainer.CatalogChangingStarted += OnCatalogChangingStarted;
            _mainContainer.CatalogChanged += OnCatalogChanged;
            _mainContainer.CloudCatalogChanged += OnCloudCatalogChanged;
            SubscribeContainerEvents();

            // Publishes the stored dynamic background option once at construction so listeners
            // start in step with the setting.
            eventAggregator.GetEvent<DynamicBackgroundOptionChangedEvent>().Publish(damSettings.UseDynamicBackground);
            Init(damSettings);
        }

        private void OnIsLiteVersionChanged(bool isLiteVersion)
        {
            IsTutorialAvailable = !isLiteVersion;
        }

        /// <summary>
        /// An empty collection leaves no image to preview, so the window background preview is
        /// removed.
        /// </summary>
        private void ImagesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Images.Count == 0)
            {
                _windowBackgroundChanger.RemovePreview();
            }
        }

        public void OnNavigateTo()
        {
            _model?.NavigateTo();
            ScrollIntoViewSelectItem?.Invoke();
        }

        /// <summary>
        /// The document is ignored; navigation behaves the same as the public overload.
        /// </summary>
        void INavigateAware.OnNavigateTo(IImageDocument document) => OnNavigateTo();

        public void OnNavigateFrom()
        {
            _model?.NavigateFrom();
        }

        private void SetUserSelectedImage()
        {
            _isImageSelectedByUser = true;
        }

        private void Init(IDAMSettings damSettings)
        {
            OnPreferredItemHeightChanged(damSettings.SelectedGalleryItemHeight);
            OnPreferredItemViewTypeChanged(damSettings.SelectedGalleryItemViewType);
        }

        /// <summary>
        /// Management, BatchProcessing and Editor stay where they are; any other module is replaced
        /// by Editor, and Windows Forms messages are pumped after the navigation so the switch is
        /// processed before the caller goes on.
        /// </summary>
        private static async Task ExitFromImageEditingMode()
        {
            switch (NavigationManager.Instance.GetCurrentModule())
            {
                case NavigationToViewEnum.Management:
                case NavigationToViewEnum.BatchProcessing:
                case NavigationToViewEnum.Editor:
                    break;
                default:
                    await NavigationManager.Instance.NavigateToModuleAsync(NavigationToViewEnum.Editor)
                                           .FreeContext();
                    System.Windows.Forms.Application.DoEvents();
                    break;
            }
        }

        /// <summary>
        /// The steps run in order: leave other modules, collapse the last expanded instrument,
        /// select in the model, open the image if the module allows, sync navigation, refresh
        /// filtered images, then move the background hook. The finally block clears
        /// _isImageChanging even if a step throws.
        /// </summary>
        private async void ImagesOnCurrentImageChanged(IGalleryImageViewModel selectedItem)
        {
            try
            {
                _isImageChanging = true;
                await ExitFromImageEditingMode().FreeContext();
                await _instrumentCollapser.CollapseLastExpandedAsync(null);

                _model.SelectImage(selectedItem?.Model.DamModel, selectedItem?.Model?.PreviewImage);
                OpenCurrentImage();

                // Navigation is updated only when it holds a different item, so a selection that
                // started in Navigation is not pushed back to it.
                if (!ReferenceEquals(selectedItem, Navigation.SelectedImage))
                {
                    Navigation.UpdateSelected(selectedItem);
                }
                _model.UpdateFilteredImages();

                ChangeBackground(selectedItem);
            }
            finally
            {
                _isImageChanging = false;
            }
        }

        /// <summary>
        /// Detaches the old item before attaching the new one, so only one item ever drives the
        /// background, and pushes the new item's preview at once instead of waiting for a change.
        /// </summary>
        private void ChangeBackground(IGalleryImageViewModel selectedItem)
        {
            if (_selectedItem != null)
            {
                _selectedItem.PropertyChanged -= OnPropertyChanged;
            }
            _selectedItem = selectedItem;
            if (_selectedItem != null)
            {
                SelectedPreviewChanged(_selectedItem.Preview);
                _selectedItem.PropertyChanged += OnPropertyChanged;
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(GalleryImageViewModel.Preview)))
            {
                // The sender is cast to GalleryImageViewModel, so only that concrete type can be
                // hooked here.
                SelectedPreviewChanged(((GalleryImageViewModel)sender).Preview);
            }
        }

        private void SelectedPreviewChanged(IImageControl preview)
        {
            // The preview becomes the background only in the Management module; elsewhere preview
            // changes are ignored.
            if (_navigationManager.IsCurrentModule(NavigationToViewEnum.Management))
            {
                _windowBackgroundChanger.SetPreview(preview);
            }
        }

        private void OnPreferredItemHeightChanged(PreferredItemHeightEnum preferredHeight)
        {
            // The height preference is mapped to a column count, and Sizes lays rows out with that
            // count.
            var cellsInRowCount = preferredHeight.ToCellsInRowCount();
            Sizes.CellsInRowCount = cellsInRowCount;
        }

        private void OnPreferredItemViewTypeChanged(PreferredItemViewTypeEnum viewType)
        {
            PreferredItemViewType = viewType;
        }

        private void MultiselectedImagesChanged()
        {
            // Keeps the drop list in step with the model's current multi-selection.
            ImagesListToDrop = _model?.GetSelectedImageModels();
        }

        private void OnCatalogChangingStarted()
        {
            UnsubscribeContainerEvents();
        }

        private void OnCatalogChanged()
        {
            // Unsubscribing again before subscribing drops any handlers still attached, so
            // handlers are not attached twice.
            UnsubscribeContainerEvents();
            SubscribeContainerEvents();
        }

        private void OnCloudCatalogChanged()
        {
            // Only matters while the mobile node is shown, because only then is the cloud
            // container the bound one.
            if (IsCurrentNodeSydalinMobile)
            {
                UnsubscribeContainerEventsByCurrentNode(_currentContainer);
                SubscribeContainerEventsByCurrentNode(_mainContainer.Cloud);
            }
        }

        private void UnsubscribeContainerEvents()
        {
            // The node handlers and the navigator hook are removed separately: the first follow
            // _currentContainer, the second the main container's current catalog.
            UnsubscribeContainerEventsByCurrentNode(_currentContainer);
            if (_mainContainer.Current != null)
            {
                _mainContainer.Current.NodeManager.NodeNavigator.CurrentNodeChanged -= OnNodeChanged;
            }
        }

        private void SubscribeContainerEvents()
        {
            if (_mainContainer.Current != null)
            {
                SubscribeContainerEventsByCurrentNode(_mainContainer.Current);
                _mainContainer.Current.NodeManager.NodeNavigator.CurrentNodeChanged += OnNodeChanged;
            }
        }

        /// <summary>
        /// Images must be replaced before the handlers are attached, since they go onto the new
        /// collection; _currentContainer is set last so unsubscribe finds the container whose
        /// handlers are live.
        /// </summary>
        private void SubscribeContainerEventsByCurrentNode(SydalinContainer container)
        {
            if (container != null)
            {
                _galleryManager.SetCurrentContainer(container);

                Images = container.GalleryImagesCollection;
                Navigation.SetGalleryImagesCollection(Images);
                HeaderViewModel.SetGalleryImagesCollection(container.GalleryImagesCollection);

                Images.UserSelectedImage += SetUserSelectedImage;
                Images.CurrentImageChanged += ImagesOnCurrentImageChanged;
                Images.CollectionChanged += ImagesCollectionChanged;
                // SelectAll and DeselectAll are bound to this collection instance, so they must be
                // removed before Images is replaced or the removal would not match.
                _galleryManager.AllImagesSelected += Images.SelectAll;
                _galleryManager.AllImagesDeselected += Images.DeselectAll;
                _galleryManager.MultiselectionChanged += OnMultiselectionChanged;
                container.ImagesManager.VirtualCopyAdded += OnVirtualCopyAdded;
                container.ImagesManager.VirtualCopyCreationStarted += OnVirtualCopyCreationStarted;
                _model.SubscribeContainerEvents(container);
                Images.SelectedCollectionChanged += MultiselectedImagesChanged;

                _currentContainer = container;
            }
        }

        /// <summary>
        /// A virtual copy being made first leaves other modules and collapses the open instrument,
        /// as a selection change does.
        /// </summary>
        private async void OnVirtualCopyCreationStarted()
        {
            await ExitFromImageEditingMode().FreeContext();
            await _instrumentCollapser.CollapseLastExpandedAsync(null);
        }

        public void OnVirtualCopyAdded(IReadOnlyCollection<IDAMImageModel> images)
        {
            // The last added copy becomes the selection; an empty collection selects nothing.
            var lastImage = images.LastOrDefault();
            if (lastImage != null)
            {
                _model.SelectImage(lastImage, null);
            }
        }

        /// <summary>
        /// The images a drag from the gallery carries: the selected ones (the current image when none
        /// is), read again each time the drag or its drop asks.
        /// </summary>
        public IEnumerable<IDAMImageModel> DraggedImages => _draggedImages ??= EnumerateDraggedImages();

        private IEnumerable<IDAMImageModel> EnumerateDraggedImages()
        {
            // A null model yields an empty list; with no multi-selection, the single current image
            // is dragged instead.
            List<IDAMImageModel> images = _model?.GetSelectedImageModels() ?? new List<IDAMImageModel>();
            if (images.Count == 0 && _model?.GetSelectedImageModel() is { } current)
            {
                images.Add(current);
            }
            foreach (IDAMImageModel image in images)
            {
                yield return image;
            }
        }

        public void OnMultiselectionChanged()
        {
            // Each selected model is matched to its view model by DamModel reference; a model with
            // no match contributes null.
            var images = _model?.GetSelectedImageModels()
                                .Select(imageModel => Images.FirstOrDefault(x => x.Model.DamModel == imageModel));
            Images.MultiSelect(images);
        }

        private void OnIsCacheMultiSelection(bool isCacheMultiSelection)
        {
            // Tells the collection to cache or drop its models for replacement, following the
            // model's flag.
            if (isCacheMultiSelection)
            {
                Images.CachedModelsForReplaceCollection();
            }
            else
            {
                Images.ClearCachedModels();
            }
        }

        private void UnsubscribeContainerEventsByCurrentNode(SydalinContainer container)
        {
            if (container != null)
            {
                // Mirrors SubscribeContainerEventsByCurrentNode; it uses Images as it stands, so
                // it has to run while the old collection is still bound.
                _model.UnsubscribeContainerEvents(container);

                Images.CurrentImageChanged -= ImagesOnCurrentImageChanged;
                Images.UserSelectedImage -= SetUserSelectedImage;
                Images.CollectionChanged -= ImagesCollectionChanged;
                Images.SelectedCollectionChanged -= MultiselectedImagesChanged;
                _galleryManager.AllImagesSelected -= Images.SelectAll;
                _galleryManager.AllImagesDeselected -= Images.DeselectAll;
                _galleryManager.MultiselectionChanged -= OnMultiselectionChanged;

                container.ImagesManager.VirtualCopyCreationStarted -= OnVirtualCopyCreationStarted;
                container.ImagesManager.VirtualCopyAdded -= OnVirtualCopyAdded;

                // Cleared so that a later node change sees any container as different and
                // subscribes it.
                _currentContainer = null;
            }
        }

        private void OnNodeChanged(CatalogNodeModel nodeModel)
        {
            // A mobile node is backed by the cloud container and any other node by the current
            // catalog; dragging is turned off for the mobile node.
            IsCurrentNodeSydalinMobile = nodeModel is LuminarMobileNodeModel;
            var container = IsCurrentNodeSydalinMobile
                ? _mainContainer.Cloud
                : _mainContainer.Current;

            IsDragEnabled = !IsCurrentNodeSydalinMobile;

            // Handlers move only when the backing container changes, so moving between nodes of
            // one catalog keeps the same subscriptions.
            if (_currentContainer != container)
            {
                UnsubscribeContainerEventsByCurrentNode(_currentContainer);
                SubscribeContainerEventsByCurrentNode(container);
            }

            HeaderViewModel.SetCurrentNode(nodeModel);
            RaisePropertyChanged(nameof(HasItems));
            // A user selection pending from the previous node does not carry over to the new one.
            _isImageSelectedByUser = false;
        }

        private void OnImagesUpdated(ImagesUpdateModeEnum updateMode, List<(GalleryImageViewModel , int )> addImages, List<(GalleryImageViewModel, int)> deleteImages)
        {
            // HasItems is raised before recalculation so the view can react to an empty or filled
            // gallery at once.
            RaisePropertyChanged(nameof(HasItems));

            Sizes.ScheduleSizesRecalculation(true, updateMode, addImages, deleteImages);
        }
        private void OpenCurrentImage()
        {
            // Opens only in Editor or BatchProcessing, where an image is loaded for work.
            if (CanOpenCurrentImage())
            {
                _commandMediator.FilesCommands.Open.Execute();
            }
        }

        private static bool CanOpenCurrentImage()
        {
            var currentModule = NavigationManager.Instance.GetCurrentModule();
            return currentModule == NavigationToViewEnum.Editor
                   || currentModule == NavigationToViewEnum.BatchProcessing;
        }

        private void OnSizesRecalculated(SizesRecalculatedArgs args)
        {
            // No layout is applied before a container has supplied Images; otherwise UpdateUIAsync
            // is run to completion before returning.
            if (Images != null)
            {
                UpdateUIAsync(args).Wait();
            }
        }

        private async Task UpdateUIAsync(SizesRecalculatedArgs args)
        {
            // Row offsets are taken first so Navigation can map images to scroll positions.
            _rowsOffsets = args.Rows.Select(x => x.VerticalOffset).ToArray();

            _argsNew = args;
            // A full Replace or UpdateAll after a node switch scrolls to the selection, for
            // example opening another folder with 500 images; with 3000 images and an animation
            // set it is deferred instead. A reload of the same node keeps the scroll offset.
            if (args.UpdateMode is ImagesUpdateModeEnum.Replace or ImagesUpdateModeEnum.UpdateAll && _lastShowedNodeModel != null && _lastShowedNodeModel != _currentContainer?.NodeManager?.CurrentNode)
            {
                if (args.SortedImages.Count > MaxImagesWithoutAnimationReplace && AnimateReplaceImagesCommand!=null)
                {
                    _newItemsForReplace = args.SortedImages;
                    await AnimateReplaceImagesCommand();
                }
                else
                {
                    ChangeCollection(args, _rowsOffsets, true, UpdateImagesCollection);
                }
            }
            else
            {
                ChangeCollection(args, _rowsOffsets, false, UpdateImagesCollection);
            }
            // Recorded after the update so the next layout can tell whether the node has changed.
            _lastShowedNodeModel = _currentContainer?.NodeManager.CurrentNode;
        }

        private void ChangeCollection(SizesRecalculatedArgs args, double[] rowsOffsets, bool isScrollToSelected, Action<SizesRecalculatedArgs, bool> actionUpdate)
        {
            // All row and collection changes run through the dispatcher, so they reach the bound
            // collections on the dispatcher's thread.
            _dispatcher.Invoke(() =>
            {
                // Rows are refilled in place rather than replaced, since Navigation holds this
                // same list.
                ImagesRows.Clear();
                ImagesRows.AddRange(args.Rows);
                actionUpdate?.Invoke(args, isScrollToSelected);
                RaisePropertyChanged(nameof(HasItems));
                Navigation.SetRowsOffsets(rowsOffsets);
                // Statistics are read after actionUpdate so the count and date range match the
                // updated collection.
                HeaderViewModel.UpdateImagesStatistic(Images.Count, Images.MinImageDate, Images.MaxImageDate);
                // While ImagesOnCurrentImageChanged is running, the selection is left alone so
                // that setting the current item here does not fight the change in progress. A
                // layout alone (the gallery resized or zoomed: a snapshot that adds nothing) keeps
                // the selection as it is.
                if (!_isImageChanging && (args.UpdateMode != ImagesUpdateModeEnum.Snapshot || args.AddImages.Count > 0))
                {
                    SelectImage();
                }
            });
        }

        private void UpdateImagesCollection(SizesRecalculatedArgs args, bool isScrollToSelected = false)
        {
            // Each mode reads a different part of the args: SortedImages for full replaces,
            // DeleteImages or AddImages with their indexes for partial ones.
            switch (args.UpdateMode)
            {
                // The gallery model names a full reload UpdateAll, new images NewImagesAvailable(InEnd)
                // and removed ones ImagesRemoved.
                case ImagesUpdateModeEnum.Replace:
                case ImagesUpdateModeEnum.UpdateAll:
                    if (isScrollToSelected)
                    {
                        Images.ReplaceFullScrollToSelected(args.SortedImages);
                    }
                    else
                    {
                        Images.ReplaceFullPreserveOffset(args.SortedImages);
                    }
                    break;

                case ImagesUpdateModeEnum.Remove:
                case ImagesUpdateModeEnum.ImagesRemoved:
                    // Highest index first so earlier removals do not shift later ones: with
                    // indexes 2 and 5, removing 5 first leaves 2 valid. An item is removed and
                    // disposed only when its index still matches.
                    var viewDeleteImages = args.DeleteImages.OrderByDescending(image => image.index);
                    foreach (var image in viewDeleteImages)
                    {
                        var galleryImageViewModel = image.model;
                        if (galleryImageViewModel != null)
                        {
                            var index = Images.IndexOf(galleryImageViewModel);
                            if (index >= 0 && image.index == index)
                            {
                                Images.RemoveAt(index);
                                galleryImageViewModel.Dispose();
                            }
                        }
                    }
                    break;

                case ImagesUpdateModeEnum.Add:
                case ImagesUpdateModeEnum.NewImagesAvailable:
                case ImagesUpdateModeEnum.NewImagesAvailableInEnd:
                    foreach (var image in args.AddImages)
                    {
                        var model = image.model;
                        var index = image.index;
                        // An index outside the collection appends: with 10 items, index 12 is
                        // added at the end, while index 10 is inserted at position 10, also the
                        // end.
                        if (index < 0 || index > Images.Count)
                        {
                            Images.Add(model);
                        }
                        else
                        {
                            Images.Insert(index, model);
                        }
                    }
                    break;

                case ImagesUpdateModeEnum.Snapshot:
                    // A snapshot appends its new items in order, without their indexes.
                    Images.AddRange(args.AddImages.Select(x => x.model));
                    break;
            }
        }

        private void SelectImage()
        {
            // -1 leaves no current item unless a user selection is pending, in which case the
            // model's selected image is looked up and the flag is consumed.
            var indexImage = -1;
            if (Images.HasItems() && _isImageSelectedByUser)
            {
                var current = _model.GetSelectedImageModel();
                var selectedItem = Images.FirstOrDefault(x => x.Model.DamModel == current);

                indexImage = Images.IndexOf(selectedItem);
                _isImageSelectedByUser = false;
            }

            Images.SetCurrentItemByIndex(indexImage);
        }

        private void DoReplace()
        {
            // Uses the rows and offsets stored by the last UpdateUIAsync but replaces with
            // _newItemsForReplace, scrolling to the selected image.
            ChangeCollection(_argsNew, _rowsOffsets, true, (args, isScrollToSelected) =>
            {
                Images.ReplaceFullScrollToSelected(_newItemsForReplace);
            });
        }
    }
}
