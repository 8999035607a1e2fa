/*
 * Keeps an ordered, keyed cache of gallery image view models for the current catalog node and
 * tells listeners what changed through ImagesUpdated. Container event handlers check that an event
 * belongs to the current node and then write it to a GalleryRenderQueue built with this instance.
 * The public Process*Async methods carry out a replace, add, add-to-end or remove: they inform
 * GalleryManager, patch or rebuild _images, and announce the added and removed view models with
 * their indexes. Nothing is announced until GalleryManager raises ReadyForImagesLoading. One
 * shared CancellationTokenSource lets each new replace, add or remove stop the background work of
 * the previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Infrastructure;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Messages;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Common.Services;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.TopToolbarEnabledEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Helpers;
using Common.Infrastructure.Images;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces.Editors;
using Common.Infrastructure.Interfaces.Events;
using Common.Infrastructure.Interfaces.Helpers;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Models.Common;
using Common.Infrastructure.Models.Images;
using Common.Infrastructure.Serialization;
using Common.UI.Dialogs;
using Common.UI.Events;
using Common.UI.Events.SystemEvents;
using Luminar.DAM.Core;
using Luminar.DAM.Core.Collections;
using Luminar.DAM.Core.ContainerEventManagers;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.EventArgs;
using Luminar.DAM.Core.Extensions;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.ContainerEventManager;
using Luminar.DAM.Core.Interfaces.Editors;
using Luminar.DAM.Core.Interfaces.Events;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Attributes;
using Luminar.DAM.Core.Models.Containers;
using Luminar.DAM.Core.Models.Images;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Services;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.DAM.Gallery.Interfaces;
using Luminar.DAM.Gallery.MenuItems.GalleryHeader.Filtering;
using Luminar.FastStart.Controls.Events;
using Luminar.UI.Helpers;
using Luminar.UI.Interfaces;
using Luminar.UI.Mvvm;
using Luminar.UI.ViewModels.BottomPanel;
using Luminar.UI.ViewModels.Gallery;
using LuminarAI.Controls.Events;
using LuminarAI.EducationCenter;
using Prism.Events;
using Common.Infrastructure.MenuItems;
using Luminar.DAM.Core.Mediators.Arguments;
using Luminar.DAM.Core.Mediators.Arguments.Results;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.Settings.Gallery;
using Luminar.UI.ExtensionMethods.CollectionExtensions;

namespace Luminar.UI.Models;

/// <summary>
/// In both add paths, a view model that cannot be stored in _images is disposed at once. Stored
/// view models are disposed when a full update clears the cache.
/// </summary>
public class GalleryModel : IDisposable
{
    /// <summary>
    /// The two lists carry added and removed view models paired with their cache index. Add-to-end
    /// uses -1 as the index, and the mode-only call sends two empty lists, never null.
    /// </summary>
    public event Action<ImagesUpdateModeEnum, List<(GalleryImageViewModel Image, int Index)>,
        List<(GalleryImageViewModel Image, int Index)>>? ImagesUpdated;

    /// <summary>
    /// Raised after GalleryManager has taken the new height, on the aggregator's background thread.
    /// </summary>
    public event Action<PreferredItemHeightEnum>? PreferredItemHeightChanged;
    /// <summary>
    /// Raised on each replace, before any clearing. It passes true when the node recorded for this
    /// replace is the same reference as the node recorded at the previous replace.
    /// </summary>
    public event Action<bool>? IsCacheMultiSelection; 

    /// <summary>
    /// Nothing changes the thumbnails' view type in this version (the zoom menu offers none), so
    /// it is not raised.
    /// </summary>
    public event Action<PreferredItemViewTypeEnum>? PreferredItemViewTypeChanged;

    private readonly MainContainer _mainContainer;
    private readonly GalleryManager _galleryManager;
    private readonly IContextMenuItemsFactory _menuItemsFactory;
    private readonly IDAMCommandMediatorContainer _commandMediatorContainer;
    private readonly IRawJpgPairManager _rawJpgPairManager;
    /// <summary>
    /// Keyed by DAM model and also indexed by position. Add inserts at positions taken from the
    /// node's full image list, add-to-end appends, and remove reports the positions held before
    /// removal.
    /// </summary>
    private readonly IndexedDictionary<IDAMImageModel, GalleryImageViewModel> _images;
    private readonly IDAMSettings _damSettings;
    private readonly IEventAggregator _eventAggregator;
    private readonly INavigationManager _navigationManager;
    private readonly IImageComposerStorage _imageComposerStorage;
    private readonly PreferredItemHeightManager _preferredItemHeightManager;
    private readonly IPluginHelper _pluginHelper;
    private readonly IGenerativeToolsNavigator _generativeToolsNavigator;
    private readonly IFilterMenuItemsCollection _filterMenuItems;
    private readonly IDispatcher _dispatcher;
    private readonly IRightPanelNavigationModel _rightPanelNavigationModel;
    /// <summary>
    /// Every operation written to it is tagged with its CurrentGeneration at the moment of writing.
    /// </summary>
    private readonly GalleryRenderQueue _renderQueue;
    /// <summary>
    /// False until ReadyForImagesLoading. Until then the cache still changes, but ImagesUpdated is
    /// not raised.
    /// </summary>
    private bool _canUpdateImages;
    /// <summary>
    /// Set while a replace runs and read through IsReplaceInProgress. It is cleared only when the
    /// replace ends without its linked token having been cancelled.
    /// </summary>
    private volatile bool _isReplaceInProgress;
    /// <summary>
    /// Node recorded when a replace event is accepted. IsCurrentNodeUpdated requires it to be
    /// non-null, so adds and replaces are ignored until one replace event has been accepted.
    /// </summary>
    private ICatalogNodeModel? _currentNode;
    private ICatalogNodeModel? _lastNodeUpdated;
    /// <summary>
    /// Shared by replace, add and remove. Each of them cancels and disposes the previous source
    /// before creating a new one linked to its own token.
    /// </summary>
    private CancellationTokenSource? _cancellationTokenSource;
    /// <summary>
    /// Last completed replace, which IsNothingChanged compares against. Add and remove reset it to
    /// null, so the next full update is never skipped as unchanged.
    /// </summary>
    private GalleryImagesUpdatedArgs? _lastUpdateArgs;

    public GalleryModel(GalleryManager galleryManager,
        MainContainer mainContainer,
        IContextMenuItemsFactory menuItemsFactory,
        IRawJpgPairManager rawJpgPairManager,
        IDAMSettings damSettings,
        IEventAggregator eventAggregator,
        INavigationManager navigationManager,
        IPluginHelper pluginHelper,
        PreferredItemHeightManager preferredItemHeightManager,
        IImageComposerStorage imageComposerStorage,
        IGenerativeToolsNavigator generativeToolsNavigator,
        IFilterMenuItemsCollection filterMenuItems,
        IDispatcher dispatcher,
        IRightPanelNavigationModel rightPanelNavigationModel)
    {
        _galleryManager = galleryManager;
        _mainContainer = mainContainer.OrThrowIfNull();
        _menuItemsFactory = menuItemsFactory;
        _rawJpgPairManager = rawJpgPairManager.OrThrowIfNull();
        // Taken from the CommandMediatorContainer singleton rather than injected, and passed to
        // every view model created later.
        _commandMediatorContainer = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();
        _images = new IndexedDictionary<IDAMImageModel, GalleryImageViewModel>();
        _eventAggregator = eventAggregator;
        _navigationManager = navigationManager;
        _imageComposerStorage = imageComposerStorage;
        _preferredItemHeightManager = preferredItemHeightManager;
        _pluginHelper = pluginHelper;
        _dispatcher = dispatcher;
        _generativeToolsNavigator = generativeToolsNavigator;
        _filterMenuItems = filterMenuItems;
        _damSettings = damSettings;
        _rightPanelNavigationModel = rightPanelNavigationModel;
        // Built before Init subscribes to any event, so the queue exists by the time the first
        // event handler writes to it.
        _renderQueue = new GalleryRenderQueue(this);
        Init();
    }

    /// <summary>
    /// Passes false as the third argument to GalleryManager.SelectImage.
    /// </summary>
    public void SelectImage(IDAMImageModel modelDamModel, IPreviewImage previewImage)
    {
        _galleryManager.SelectImage(modelDamModel, previewImage, false);
    }

    /// <summary>
    /// Read from outside the replace path; the backing field is volatile.
    /// </summary>
    public bool IsReplaceInProgress => _isReplaceInProgress;
    
    /// <summary>
    /// Returns a copy in cache order, so callers may hold it while _images keeps changing.
    /// </summary>
    public List<GalleryImageViewModel> GetSortedImages()
    {
        return _images.GetAllValues().ToList();
    }

    /// <summary>
    /// Runs GalleryManager's multiselection through the raw/JPG pair manager's
    /// GetMultiSelectedWithAllPairs before returning it.
    /// </summary>
    public List<IDAMImageModel> GetSelectedImageModels()
    {
        var selectedImages = _galleryManager.GetMultiselectedImageModels();
        return _rawJpgPairManager.GetMultiSelectedWithAllPairs(selectedImages);
    }

    public List<IDAMImageModel> GetFilteredMultiselectedImageModels()
    {
        return _galleryManager.GetFilteredMultiselectedImageModels();
    }

    public IDAMImageModel? GetSelectedImageModel()
    {
        return _galleryManager.CurrentSelectedModel;
    }

    /// <summary>
    /// Takes every image in the trash out of the open catalogue.
    /// </summary>
    public Task EmptyTrashAsync()
    {
        // With no open catalogue, returns an already completed task instead of null.
        return _mainContainer.Current?.ImagesManager.EmptyTrashAsync() ?? Task.CompletedTask;
    }

    /// <summary>
    /// Takes every image of the Lost Edits shortcut out of the open catalogue.
    /// </summary>
    public void EmptyLostEdits()
    {
        // Does nothing when there is no open catalogue.
        _mainContainer.Current?.LostEditsManger.RemoveAllImages();
    }

    public void SetRawPairFilterOption(RawJpgPairDisplayOptions rawJpgPairDisplayOption,
        GalleryImagesCollection galleryImages)
    {
        // Applies the option to the current node of the collection's own container, which need not
        // be _mainContainer.Current. Nothing happens when that container has no current node.
        galleryImages.ContainerEventManager.LuminarContainer.NodeManager.CurrentNode?.SetRawJpgFilterSettings(
            rawJpgPairDisplayOption);
    }

    /// <summary>
    /// Outside plugin mode, saves the current image composer's last state without awaiting; errors
    /// are only logged. It then refreshes Edit-filtered results and publishes ZoomEnabled(true).
    /// </summary>
    public void NavigateTo()
    {
        if (!_pluginHelper.IsPluginMode)
        {
            var imageComposer = _imageComposerStorage.CurrentImageComposer;
            if (imageComposer != null)
            {
                imageComposer.SaveLastStateAsync().DontAwaitLogError();
            }
        }

        UpdateFilteredImages();
        _eventAggregator.GetEvent<ZoomEnabled>().Publish(true);
    }
    
    /// <summary>
    /// A null container is ignored. Virtual-copy additions go through the full replace handler,
    /// while virtual-copy removals share the remove handler. Subscribing the same container twice
    /// attaches each handler twice.
    /// </summary>
    public void SubscribeContainerEvents(LuminarContainer? container)
    {
        if (container == null) return;
        container.ContainerEventManager.GalleryImagesUpdated += OnGalleryImagesUpdated;
        container.ContainerEventManager.GalleryImagesAdded += OnGalleryImagesAdded;
        container.ContainerEventManager.GalleryImagesAddedToEnd += OnGalleryImagesAddedToEnd;
        container.ContainerEventManager.VirtualCopiesAdded += OnGalleryImagesUpdated;
        container.ContainerEventManager.GalleryImagesRemoved += OnGalleryImagesRemoved;
        container.ContainerEventManager.VirtualCopiesRemoved += OnGalleryImagesRemoved;
    }

    /// <summary>
    /// Must mirror SubscribeContainerEvents handler for handler, or a container keeps calling this
    /// model after it is detached.
    /// </summary>
    public void UnsubscribeContainerEvents(LuminarContainer? container)
    {
        if (container == null) return;
        container.ContainerEventManager.GalleryImagesUpdated -= OnGalleryImagesUpdated;
        container.ContainerEventManager.GalleryImagesAdded -= OnGalleryImagesAdded;
        container.ContainerEventManager.GalleryImagesAddedToEnd -= OnGalleryImagesAddedToEnd;
        container.ContainerEventManager.VirtualCopiesAdded -= OnGalleryImagesUpdated;
        container.ContainerEventManager.GalleryImagesRemoved -= OnGalleryImagesRemoved;
        container.ContainerEventManager.VirtualCopiesRemoved -= OnGalleryImagesRemoved;
    }

    public void NavigateFrom()
    {
    }

    private void Init()
    {
        // The first images reach listeners only after this event sets _canUpdateImages.
        _galleryManager.ReadyForImagesLoading += OnReadyForImagesLoading;

        // The gallery's generative commands (the library panel's tools, the tutorial's hint) open
        // the tool on the selected image.
        var galleryCommands = _commandMediatorContainer.GalleryCommands;
        // Each command opens its tool on GetSelectedImageModel() at the moment the command runs,
        // not at wiring time.
        galleryCommands.NavigateToGenEraseView.ActionExecute = () => NavigateToGenerativeMode(NavigationToViewEnum.GenErase);
        galleryCommands.NavigateToGenSwapView.ActionExecute = () => NavigateToGenerativeMode(NavigationToViewEnum.GenerativeSwap);
        galleryCommands.NavigateToGenXpandView.ActionExecute = () => NavigateToGenerativeMode(NavigationToViewEnum.GenerativeXpand);

        // BackgroundThread means both handlers run off the publisher's thread, so
        // PreferredItemHeightChanged listeners are also called on a background thread.
        _eventAggregator.GetEvent<PreferredItemHeightChanged>()
            .Subscribe(OnPreferredItemHeightChanged, ThreadOption.BackgroundThread);

        _eventAggregator.GetEvent<MonitorColorProfileChanged>()
            .Subscribe(OnMonitorColorProfileChanged, ThreadOption.BackgroundThread);
    }

    /// <summary>
    /// Fire-and-forget; a null selected image is passed on unchanged.
    /// </summary>
    private void NavigateToGenerativeMode(NavigationToViewEnum mode) =>
        _generativeToolsNavigator.NavigateToGenerativeModeAsync(GetSelectedImageModel(), mode).DontAwait();

    private void OnReadyForImagesLoading()
    {
        // The flag is set first so the following call is not suppressed. It announces UpdateAll
        // with two empty lists.
        _canUpdateImages = true;
        UpdateImages(ImagesUpdateModeEnum.UpdateAll);
    }

    private void OnPreferredItemHeightChanged(PreferredItemHeightEnum itemHeight)
    {
        _galleryManager.SetPreferredItemHeight(itemHeight);
        PreferredItemHeightChanged?.Invoke(itemHeight);
    }

    /// <summary>
    /// True only when the event's node and the current node are both LuminarMobileNodeModel and the
    /// event comes from a container other than the current one. Such events are accepted even
    /// though the node references differ.
    /// </summary>
    private bool IsNodeLuminarMobileAndCurrent(ICatalogNodeModel? argCatalogNodeModel,
        LuminarContainer? argLuminarContainer)
    {
        var current = _mainContainer.Current?.NodeManager?.CurrentNode;
        return argCatalogNodeModel is LuminarMobileNodeModel
               && current is LuminarMobileNodeModel
               && argLuminarContainer != _mainContainer.Current;
    }

    /// <summary>
    /// Needs _currentNode set, plus one of two cases. Either the event's node is the same reference
    /// as both _currentNode and the current container's node, or the mobile case holds. An event
    /// for folder A arriving after the user opened folder B fails both checks.
    /// </summary>
    private bool IsCurrentNodeUpdated(ICatalogNodeModel? argCatalogNodeModel, LuminarContainer? argLuminarContainer)
    {
        return _currentNode != null
               && ((ReferenceEquals(_currentNode, argCatalogNodeModel)
                    && ReferenceEquals(_mainContainer.Current?.NodeManager?.CurrentNode,
                        argCatalogNodeModel))
                   || IsNodeLuminarMobileAndCurrent(argCatalogNodeModel, argLuminarContainer));
    }

    /// <summary>
    /// Cancels running work before queueing, so an older replace's metadata and virtual-copy work
    /// stops. It then records the node that ProcessReplaceAsync checks through
    /// IsCurrentNodeUpdated.
    /// </summary>
    private void OnGalleryImagesUpdated(GalleryImagesUpdatedArgs updateArgs)
    {
        var currentNode = _mainContainer.Current?.NodeManager?.CurrentNode;
        var isOk = ReferenceEquals(currentNode, updateArgs.CatalogNode) ||
                   IsNodeLuminarMobileAndCurrent(updateArgs.CatalogNode, updateArgs.LuminarContainer);
        if (!isOk)
        {
            return;
        }

        CancelCurrentProcessing();
        _renderQueue.EnqueueReplace(updateArgs);
        _currentNode = currentNode;
    }

    /// <summary>
    /// Order matters here. GalleryManager is told first, then the cache is cleared (on UpdateAll)
    /// and refilled, then navigation is awaited, and only then the mode is announced.
    /// </summary>
    public async Task ProcessReplaceAsync(GalleryImagesUpdatedArgs updateArgs, CancellationToken token)
    {
        // Starts as None so the finally block clears the in-progress flag on the early return
        // paths.
        var newToken = CancellationToken.None;
        try
        {
            // Cancels again because an add or remove may have created a new source after this
            // replace was queued.
            CancelCurrentProcessing();
            // Skips stale nodes, cancelled tokens, and full updates whose children match the last
            // completed replace.
            if (!IsCurrentNodeUpdated(updateArgs.CatalogNode, updateArgs.LuminarContainer) ||
                token.IsCancellationRequested || IsNothingChanged(updateArgs))
            {
                return;
            }

            _isReplaceInProgress = true;
            // Linked, so either the queue's token or the next CancelCurrentProcessing call stops
            // this replace.
            _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token);
            newToken = _cancellationTokenSource?.Token ?? CancellationToken.None;
            var container = updateArgs.LuminarContainer;
            // Selection is set only on full updates, and not while the gallery is filtered by
            // Edit.
            var needSetSelected = updateArgs.UpdateMode == ImagesUpdateModeEnum.UpdateAll &&
                                  !_filterMenuItems.IsFilterBy(FilterTypeEnum.Edit);
            _galleryManager.GalleryImagesUpdated(updateArgs, needSetSelected);
            // For UpdateAll this disposes every cached view model and empties _images, so the loop
            // below rebuilds the cache from scratch.
            CleanDependencies(updateArgs);
            var images = updateArgs.ChildImages?.WhereNotNull();
            if (images.HasItems() && updateArgs.CanUpdate())
            {
                // Started without awaiting; the linked token is handed to the metadata update.
                UpdateMetadata(images, container, updateArgs.CatalogNode, newToken);
                UpdateImages(images, container, newToken);
            }

            await TryNavigateToGalleryAsync(updateArgs);
            // If a newer operation cancelled this one during navigation, nothing is announced and
            // _lastUpdateArgs keeps its previous value.
            if (!newToken.IsCancellationRequested)
            {
                _isReplaceInProgress = false;
                // Announces the update mode with two empty lists.
                UpdateImages(updateArgs.UpdateMode);
                _lastUpdateArgs = updateArgs;
            }
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            // Leaves the flag set when cancelled.
            if (!newToken.IsCancellationRequested)
                _isReplaceInProgress = false;
        }
    }

    /// <summary>
    /// Acts only while filtering by Edit. It refreshes the current node of the current node
    /// container without awaiting, and errors are logged.
    /// </summary>
    public void UpdateFilteredImages()
    {
        if (!_filterMenuItems.IsFilterBy(FilterTypeEnum.Edit))
        {
            return;
        }
        var container = _mainContainer.CurrentNodeContainer;
        if (container == null)
        {
            return;
        }
        var currentNodeModel = container.NodeManager.CurrentNode;
        if (currentNodeModel == null)
        {
            return;
        }
        currentNodeModel.RefreshCurrentNodeAsync().DontAwaitLogError();
    }

    /// <summary>
    /// Cancels and disposes the old source and clears the field, so a later call has nothing left
    /// to cancel.
    /// </summary>
    private void CancelCurrentProcessing()
    {
        var oldCancellationTokenSource = _cancellationTokenSource;
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource = null;
        if (oldCancellationTokenSource == null)
            return;
        oldCancellationTokenSource.Dispose();
    }

    /// <summary>
    /// Reports "unchanged" only for UpdateAll on the same node reference as the last completed
    /// replace, and only when its children are the same references in the same order. Example:
    /// refreshing a folder that yields the identical list [A,B,C] is skipped, while [A,C,B] is not.
    /// </summary>
    private bool IsNothingChanged(GalleryImagesUpdatedArgs updateArgs)
    {
        var isNothingChanged = false;
        if (_lastUpdateArgs != null
            && updateArgs.ChildImages != null
            && ReferenceEquals(updateArgs.CatalogNode, _lastUpdateArgs.CatalogNode)
            && updateArgs.UpdateMode == ImagesUpdateModeEnum.UpdateAll)
        {
            try
            {
                isNothingChanged =
                    updateArgs.ChildImages.AreSameReferencesInOrder(_lastUpdateArgs.ChildImages);
            }
            catch (Exception ex)
            {
                // A comparison failure is logged and treated as a change, so the replace still
                // runs.
                Log.Error("Update view failed", ex);
            }
        }

        return isNothingChanged;
    }

    /// <summary>
    /// Checks the node here, then writes the add with the queue's current generation.
    /// </summary>
    private void OnGalleryImagesAdded(GalleryImagesAddedArgs addedArgs)
    {
        if (_images == null || addedArgs.AddImages == null || addedArgs.LuminarContainer == null ||
            !addedArgs.AddImages.HasItems() ||
            !IsCurrentNodeUpdated(addedArgs.CatalogNode, addedArgs.LuminarContainer))
        {
            return;
        }

        _renderQueue.TryWrite(GalleryRenderOperation.ForAdd(addedArgs, _renderQueue.CurrentGeneration));
    }

    /// <summary>
    /// AddImages is the set of new models, and ImageModels is the node's full list, which supplies
    /// insertion positions. Example: full list [A,B,C,D], cache [A,C], added [D,B] gives (B,1) and
    /// (D,3). After sorting, inserting B at 1 makes [A,B,C], and D at 3 makes [A,B,C,D].
    /// </summary>
    public Task ProcessAddAsync(GalleryImagesAddedArgs addedArgs, CancellationToken token)
    {
        var addedArgsImageModels = addedArgs.ImageModels;
        List<IDAMImageModel>? allFromCacheModels = addedArgsImageModels?.ToList();
        if (_images == null || allFromCacheModels == null || addedArgs.LuminarContainer == null ||
            !addedArgs.AddImages.HasItems() ||
            !IsCurrentNodeUpdated(addedArgs.CatalogNode, addedArgs.LuminarContainer))
        {
            return Task.CompletedTask;
        }

        var updatedArgs = addedArgs.LuminarContainer.ContainerEventManager
            .CreateImagesUpdatedArgs(allFromCacheModels, ImagesUpdateModeEnum.NewImagesAvailable,
                addedArgs.CatalogNode);
        // GalleryManager receives the full list as NewImagesAvailable, without setting a
        // selection.
        _galleryManager.GalleryImagesUpdated(updatedArgs, false);
        var isAdded = false;

        var imagesToAdd = new List<(GalleryImageViewModel ViewModel, int Index)>();
        foreach (var addImage in addedArgs.AddImages)
        {
            // Added models that are missing from the full list are skipped.
            var index = allFromCacheModels.IndexOf(addImage);
            if (index < 0 || index >= allFromCacheModels.Count)
                continue;
            var viewModel = CreateImageViewModel(addImage, addedArgs.LuminarContainer);
            imagesToAdd.Add((viewModel, index));
        }

        // Ascending order is required, because each insert shifts the positions after it, as the
        // example above shows.
        imagesToAdd.Sort((x, y) => x.Index.CompareTo(y.Index));
        // Iterates over a copy because failed entries are removed from imagesToAdd inside the
        // loop.
        foreach (var tuple in imagesToAdd.ToList())
        {
            var imageViewModel = tuple.ViewModel;
            var adjustedIndex = tuple.Index;
            var damModelInCache = imageViewModel?.Model?.DamModel;
            // An entry is dropped and its view model disposed when the model is already cached or
            // the insert fails. Listeners then receive only entries that were really inserted.
            if (damModelInCache != null && !_images.ContainsKey(damModelInCache) &&
                _images.TryInsert(adjustedIndex, damModelInCache, imageViewModel))
                isAdded = true;
            else
            {
                imagesToAdd.Remove(tuple);
                imageViewModel?.Dispose();
            }
        }

        // Only when something was inserted: restart the token, recompute virtual-copy flags, and
        // announce the additions.
        if (isAdded)
        {
            CancelCurrentProcessing();
            _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token);
            UpdateVirtualCopies(_cancellationTokenSource?.Token ?? CancellationToken.None);
            UpdateImages(ImagesUpdateModeEnum.NewImagesAvailable, imagesToAdd);
        }

        // Cleared so the next full update is compared afresh instead of being skipped as
        // unchanged.
        _lastUpdateArgs = null;
        return Task.CompletedTask;
    }

    private void OnGalleryImagesAddedToEnd(GalleryImagesAddedToEndArgs addedArgs)
    {
        if (_images == null || addedArgs.AddImages == null || addedArgs.LuminarContainer == null ||
            !addedArgs.AddImages.HasItems() ||
            !IsCurrentNodeUpdated(addedArgs.CatalogNode, addedArgs.LuminarContainer))
        {
            return;
        }

        _renderQueue.TryWrite(GalleryRenderOperation.ForAddToEnd(addedArgs, _renderQueue.CurrentGeneration));
    }

    /// <summary>
    /// Appends AddImages in order, and each announced entry carries index -1. GalleryManager
    /// receives only the appended models, not the full list. Unlike ProcessAddAsync, this method
    /// neither restarts the token nor updates virtual copies.
    /// </summary>
    public Task ProcessAddToEndAsync(GalleryImagesAddedToEndArgs addedArgs, CancellationToken token)
    {
        if (token.IsCancellationRequested
            || _images == null || addedArgs.LuminarContainer == null || !addedArgs.AddImages.HasItems() ||
            !IsCurrentNodeUpdated(addedArgs.CatalogNode, addedArgs.LuminarContainer))
        {
            return Task.CompletedTask;
        }

        var imageModels = addedArgs.AddImages.ToList();
        var updatedArgs = addedArgs.LuminarContainer.ContainerEventManager
            .CreateImagesUpdatedArgs(imageModels, ImagesUpdateModeEnum.NewImagesAvailableInEnd,
                addedArgs.CatalogNode);
        _galleryManager.GalleryImagesUpdated(updatedArgs, false);
        var addedViewModels = new List<(GalleryImageViewModel, int)>();
        foreach (var imageModel in imageModels)
        {
            if (imageModel == null) continue;
            var newVm = CreateImageViewModel(imageModel, addedArgs.LuminarContainer);
            // A model already in the cache makes TryAdd fail, and the freshly built view model is
            // disposed.
            if (_images.TryAdd(imageModel, newVm))
                addedViewModels.Add((newVm, -1));
            else
                newVm.Dispose();
        }

        // A cancellation at this point skips the announcement, although the cache has already been
        // appended to.
        if (!token.IsCancellationRequested)
        {
            UpdateImages(ImagesUpdateModeEnum.NewImagesAvailableInEnd, addedViewModels);
        }

        _lastUpdateArgs = null;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Unlike the add handlers, this one does not check the event's node against the current node.
    /// </summary>
    private void OnGalleryImagesRemoved(GalleryImagesRemovedArgs imagesRemovedArgs)
    {
        if (imagesRemovedArgs.ImageModels != null && imagesRemovedArgs.LuminarContainer != null &&
            imagesRemovedArgs.ImageModels.HasItems())
        {
            _renderQueue.TryWrite(GalleryRenderOperation.ForRemove(imagesRemovedArgs,
                _renderQueue.CurrentGeneration));
        }
    }

    /// <summary>
    /// Keeps only models flagged IsRemoved that are still cached. Null input gives an empty list.
    /// </summary>
    public IReadOnlyCollection<IDAMImageModel> GetRemovedFromCatalogImages(
        IEnumerable<IDAMImageModel>? imageModels)
    {
        return imageModels?.Where(imageModel =>
                imageModel != null && imageModel.IsRemoved && _images.ContainsKey(imageModel))
            .ToList()
            ?? [];
    }

    /// <summary>
    /// Works in two passes. Positions are collected from the untouched cache first, and removal by
    /// key follows, so reported indexes are positions before removal. Example: cache [A,B,C] minus
    /// [C,A] reports (C,2) and (A,0).
    /// </summary>
    public Task ProcessRemoveAsync(GalleryImagesRemovedArgs imagesRemovedArgs, CancellationToken token)
    {
        var removedArgsImageModels = imagesRemovedArgs.ImageModels;
        List<IDAMImageModel>? allFromCacheModels = removedArgsImageModels?.ToList();
        if (token.IsCancellationRequested
            || allFromCacheModels == null || imagesRemovedArgs.LuminarContainer == null ||
            !allFromCacheModels.HasItems() ||
            !_images.HasItems())
        {
            return Task.CompletedTask;
        }

        var updatedArgs = imagesRemovedArgs.LuminarContainer.ContainerEventManager
            .CreateImagesUpdatedArgs(allFromCacheModels, ImagesUpdateModeEnum.ImagesRemoved,
                imagesRemovedArgs.CatalogNode);
        _galleryManager.GalleryImagesUpdated(updatedArgs, false);
        var isDeleted = false;
        var deleteViewModels = new List<(GalleryImageViewModel, int)>();

        foreach (var allFromCacheModel in allFromCacheModels)
        {
            // Models not in the cache give a negative index and are skipped.
            var index = _images.IndexOf(allFromCacheModel);

            if (index < 0 || index >= _images.Count)
                continue;

            var imageViewModel = _images.GetByIndex(index);
            if (imageViewModel != null)
            {
                deleteViewModels.Add((imageViewModel, index));
            }
        }

        foreach (var (toDelete, _) in deleteViewModels)
        {
            var key = toDelete?.Model?.DamModel;
            if (key != null)
            {
                // The compound assignment keeps isDeleted true once any single removal succeeds.
                isDeleted |= _images.Remove(key);
            }
        }

        if (isDeleted)
        {
            CancelCurrentProcessing();
            _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token);
            // When the cache has just become empty, the node manager is told that images were
            // removed from the catalog.
            if (!_images.HasItems())
            {
                imagesRemovedArgs.LuminarContainer.NodeManager.ImagesRemovedFromCatalog();
            }

            UpdateVirtualCopies(_cancellationTokenSource?.Token ?? CancellationToken.None);
            // The add list is passed as an empty list; only the removed pairs are announced.
            UpdateImages(ImagesUpdateModeEnum.ImagesRemoved, new List<(GalleryImageViewModel, int)>(),
                deleteViewModels);
        }

        _lastUpdateArgs = null;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Starts the high-priority metadata update without awaiting it, handing on the caller's token.
    /// </summary>
    private void UpdateMetadata(IEnumerable<IDAMImageModel> imageModels, LuminarContainer container,
        ICatalogNodeModel catalogNode,
        CancellationToken token)
    {
        var task = container.ImageUpdatingManager.UpdateMetadataWithHighPriorityAsync(imageModels, catalogNode, token);
        task.DontAwait();
    }

    /// <summary>
    /// Appends uncached, non-null models in the given order and stops early on cancellation. It
    /// raises nothing itself; the caller announces later.
    /// </summary>
    private void UpdateImages(IEnumerable<IDAMImageModel> imageModels, LuminarContainer container,
        CancellationToken token)
    {
        foreach (var model in imageModels)
        {
            if (token.IsCancellationRequested)
                break;
            if (!_images.ContainsKey(model) && model != null)
                _images.TryAdd(model, CreateImageViewModel(model, container));
        }

        if (!token.IsCancellationRequested)
            UpdateVirtualCopies(token);
    }

    /// <summary>
    /// Runs on the thread pool over a snapshot of the keys. The token is checked before and during
    /// the loop.
    /// </summary>
    private void UpdateVirtualCopies(CancellationToken token)
    {
        Task.Run(() =>
        {
            var all = GetCacheList();
            if (token.IsCancellationRequested) return;
            foreach (var model in all)
            {
                if (token.IsCancellationRequested)
                    break;
                if (model.IsVirtualCopy)
                {
                    // Only virtual copies are refreshed; other models are passed over.
                    model.UpdateRawJpgAndVirtualCopyAttributes();

                    if (_images.TryGetValue(model, out var imageViewModel))
                    {
                        var isLast = _galleryManager.IsLastVirtualCopy(model);
                        // The flag is cleared on the copy GalleryManager reports as the last one,
                        // and set on every other virtual copy that is cached.
                        imageViewModel.AttributesViewModel.IsVirtualCopy = !isLast;
                    }
                }
            }
        }, token).DontAwait();
    }

    /// <summary>
    /// The event is raised before clearing, so listeners see the previous cache. The preview queue
    /// is emptied before the view models are disposed.
    /// </summary>
    private void CleanDependencies(GalleryImagesUpdatedArgs updateArgs)
    {
        var clearViewModels = updateArgs.UpdateMode == ImagesUpdateModeEnum.UpdateAll;
        IsCacheMultiSelection?.Invoke(ReferenceEquals(_lastNodeUpdated, _currentNode));
        if (clearViewModels)
        {
            _galleryManager.ClearImagesPreviewsQueue();
            CleanViewModelDependencies();
        }

        // Remembered for the next replace's IsCacheMultiSelection comparison.
        _lastNodeUpdated = _currentNode;
    }

    /// <summary>
    /// Disposes each cached view model through a snapshot of the keys, then empties the cache.
    /// </summary>
    private void CleanViewModelDependencies()
    {
        foreach (var model in GetCacheList())
        {
            if (_images.TryGetValue(model, out var imageViewModel))
            {
                imageViewModel.Dispose();
            }
        }
        
        _images.Clear();
    }

    private Task TryNavigateToGalleryAsync(GalleryImagesUpdatedArgs updateArgs)
    {
        if (updateArgs.NeedNavigateToGallery)
        {
            // Uses the NavigationManager singleton rather than the injected _navigationManager.
            return NavigationManager.Instance.NavigateToModuleAsync(NavigationToViewEnum.Gallery);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Gated by _canUpdateImages. Null lists become new empty lists, so listeners never receive
    /// null.
    /// </summary>
    private void UpdateImages(ImagesUpdateModeEnum updateMode,
        List<(GalleryImageViewModel Image, int Index)>? addImages = null,
        List<(GalleryImageViewModel Image, int Index)>? deleteImages = null)
    {
        if (_canUpdateImages)
        {
            ImagesUpdated?.Invoke(updateMode,
                addImages ?? new List<(GalleryImageViewModel Image, int Index)>(),
                deleteImages ?? new List<(GalleryImageViewModel Image, int Index)>());
        }
    }

    /// <summary>
    /// Each view model is bound to the managers of the container passed in, which is the container
    /// of the event being processed.
    /// </summary>
    private GalleryImageViewModel CreateImageViewModel(IDAMImageModel model, LuminarContainer container)
    {
        return new GalleryImageViewModel(model, _galleryManager, container.NodeManager,
            container.ImageUpdatingManager,
            container.PreviewManager,
            container.CommonPreviewTaskProvider, container.GeneratingPreviewTaskProvider, _menuItemsFactory,
            _commandMediatorContainer, _navigationManager, _generativeToolsNavigator, _damSettings, _filterMenuItems, _dispatcher,
            _rightPanelNavigationModel);
    }

    /// <summary>
    /// Runs on a background thread and starts each view model's color context update without
    /// awaiting it. A NullReferenceException or InvalidOperationException ends the loop silently,
    /// leaving the remaining view models unrefreshed.
    /// </summary>
    private void OnMonitorColorProfileChanged(MonitorColorProfileChangedEventArgs args)
    {
        try
        {
            foreach (var model in GetCacheList())
            {
                if (_images.TryGetValue(model, out var imageViewModel))
                {
                    imageViewModel.UpdateColorContextAsync().DontAwait();
                }
            }
        }
        catch (NullReferenceException)
        {
        }
        catch (InvalidOperationException)
        {
        }
    }

    /// <summary>
    /// A copy of the keys, so callers can enumerate it while _images changes.
    /// </summary>
    private List<IDAMImageModel> GetCacheList() => _images.GetAllKeys().ToList();

    /// <summary>
    /// Passes the zoom level to PreferredItemHeightManager.
    /// </summary>
    public void GalleryZoomValueChange(PreferredItemHeightEnum preferredHeight)
    {
        _preferredItemHeightManager.Zoom(preferredHeight);
    }

    /// <summary>
    /// Disposes the render queue only.
    /// </summary>
    public void Dispose()
    {
        _renderQueue?.Dispose();
    }
}
