/*
 * Represents one image tile in the gallery, wrapping an IDAMImageModel and loading its preview
 * only while the tile is visible. Becoming visible registers this object as the DAM model's
 * behavior and, on a thread-pool task, queues a low-priority default preview load on one of two
 * priority task providers, picked by whether the image is in its original state. Results come back
 * through IDAMImageModelBehavior.PreviewUpdated, which stores the preview, refreshes the UI
 * through the dispatcher and may queue a follow-up load at the size the current view needs. Queued
 * loads are kept as linked-list node handles so they can be re-prioritized or cancelled. Hiding or
 * disposing cancels pending work and detaches from the DAM model, and most other DAM callbacks are
 * passed on to the gallery-level behavior.
 */
using Common.Core.Tasks;
using Common.Core.Tasks.OperationItems;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.CommandManagers;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Gallery;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.DAM.Infrastructure.Interfaces;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NavigationToViewEnum = Common.Infrastructure.Enums.NavigationToViewEnum;

namespace Luminar.UI.Models;

public class GalleryImageModel : IGalleryImageModel, IPreviewGalleryImageModel, IDAMImageModelBehavior, IDisposable
{
    #region Private fields
    /// <summary>
    /// Read inside the thread-pool task started by GetPreview as well as by callers on other
    /// threads, so it is volatile so that each read sees the latest write.
    /// </summary>
    private volatile bool _disposed;
    private readonly INodeManager _nodeManager;
    private readonly IPreviewManager _previewManager;
    private readonly GalleryManager _galleryManager;
    private readonly IImageImportingManager _imageAttributesManager;
    private readonly PriorityQueuedTaskProvider _commonPreviewTaskProvider;
    /// <summary>
    /// Handles loads for images that are not in their original state, for both default and
    /// size-specific requests; unedited images use the common provider.
    /// </summary>
    private readonly PriorityQueuedTaskProvider _generatingPreviewTaskProvider;
    /// <summary>
    /// Replaced by a new source whenever the image becomes visible or EnqueueUpdatePreview runs,
    /// and cancelled in ClearImage, so hiding the tile stops loads queued under the old token.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource;
    /// <summary>
    /// Metadata of the last accepted preview, without the image. Its StateHash and PreviewSize
    /// decide whether a later result replaces the preview being shown.
    /// </summary>
    private IImagePreviewDataModel _displayedPreviewArgs;
    private IGalleryImageModelBehavior _galleryImageModelBehavior;
    private readonly INavigationManager _navigationManager;
    private readonly IRightPanelNavigationModel _rightPanelNavigationModel;
    private IDispatcher _uiDispatcher;
    private IPreviewImage _previewImage;
    /// <summary>
    /// One queued-task handle per requested size, so a repeated request for the same size can
    /// re-prioritize the queued task instead of adding another. It is set to null on dispose, and
    /// EnqueueGetPreview then returns early.
    /// </summary>
    private ConcurrentDictionary<PreviewSizeEnum, LinkedListNode<PriorityQueueItem<Action>>> _previewLoadOperationTokens;
    private LinkedListNode<PriorityQueueItem<Action>> _defaultLoadOperationToken;
    /// <summary>
    /// Set by the ImagePreviewUpdating callback and cleared once the UI preview has been refreshed.
    /// While set, ImageStateChanged recomputes the indicator.
    /// </summary>
    private bool _isPreviewUpdating;
    #endregion

    #region Properties
    public IDAMImageModel DamModel { get; private set; }

    public bool IsImageAccessible => DamModel?.GetIsImageAccessible() ?? false;

    public string Guid => DamModel?.Guid ?? string.Empty;

    public string FileName => DamModel?.GetFileName();

    public IPreviewImage PreviewImage => _previewImage;

    public bool IsSuperSelected { get; private set; }
    
    public bool IsUserAttributesEnabled { get; private set; }

    public bool IsMultiSelected { get; set; }

    public bool AllowDrag => _nodeManager.CurrentNode?.CanDragImages ?? false;

    public bool IsVisible { get; private set; }

    #endregion

    #region Constructors
#pragma warning disable AV1561
    public GalleryImageModel(IDAMImageModel damModel,
        GalleryManager galleryManager,
        INodeManager nodeManager, 
        IImageImportingManager imageAttributesManager,
        IPreviewManager previewManager,
        PriorityQueuedTaskProvider commonPreviewTaskProvider,
        PriorityQueuedTaskProvider generatingPreviewTaskProvider,
        IGalleryImageModelBehavior behavior,
        INavigationManager navigationManager,
        IDispatcher dispatcher,
        IRightPanelNavigationModel rightPanelNavigationModel)
    {
        // Null checks run before Init, which reads _nodeManager.
        _nodeManager = nodeManager.OrThrowIfNull(nameof(nodeManager));
        DamModel = damModel.OrThrowIfNull(nameof(damModel));
        _galleryManager = galleryManager.OrThrowIfNull(nameof(galleryManager));
        _imageAttributesManager = imageAttributesManager.OrThrowIfNull(nameof(imageAttributesManager));
        _previewManager = previewManager.OrThrowIfNull(nameof(previewManager));
        _cancellationTokenSource = new CancellationTokenSource();
        _commonPreviewTaskProvider = commonPreviewTaskProvider;
        _generatingPreviewTaskProvider = generatingPreviewTaskProvider;
        _galleryImageModelBehavior = behavior;
        _uiDispatcher = dispatcher.OrThrowIfNull(nameof(dispatcher));
        _navigationManager = navigationManager;
        _rightPanelNavigationModel = rightPanelNavigationModel;
        Init();
    }
#pragma warning restore AV1561
    #endregion

    #region Public methods
    public void NotifyImageVisible()
    {
        if (_disposed) return;

        // A preview that is already held means a load has finished for this visible period, so a
        // repeated notification queues nothing.
        if (_previewImage != null) return;

        if (!IsVisible)
        {
            IsVisible = true;
            try
            {
                // Registering as the DAM model's behavior before the load starts lets
                // PreviewUpdated callbacks reach this instance. ClearImage undoes it.
                DamModel?.SetBehavior(this);
                _cancellationTokenSource = new CancellationTokenSource();
                GetPreview(_cancellationTokenSource.Token);
            }
            catch (OperationCanceledException) { }
        }
    }

    /// <summary>
    /// Sets IsVisible to false before ClearImage, so any later callback finds IsImageAvailable
    /// false and drops its result.
    /// </summary>
    public void NotifyImageHidden()
    {
        if (IsVisible && !_disposed)
        {
            _galleryImageModelBehavior?.ImagePreviewUpdating(false);
            IsVisible = false;
            ClearImage(); 
        }
    }

    public bool CanNavigateToDevelopView()
    {
        var model = DamModel;
        return model?.GetIsImageAccessible() == true && model.IsLost == false && model.IsTrashed == false;
    }

    public bool CanNavigateToSingleImageView()
    {
        // True only when a DAM model exists and is not the gallery's currently selected model. A
        // null DamModel yields false through the ?? true.
        return !(DamModel?.Equals(_galleryManager?.CurrentSelectedModel) ?? true);
    }

    public void NavigateToSingleImage()
    {
        // Raising selection on the DAM model first lets the Open command below act on this image.
        SetCurrentImage();

        FilesCommandManager filesCommandManager = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands;
        if (filesCommandManager.Open.CanExecute())
            filesCommandManager.Open.Execute();
    }

    public void NavigateToSingleImageDevelopView()
    {
        NavigateToSingleImage();
        // Mobile nodes open the Info panel instead of Develop.
        if (_nodeManager.CurrentNode is LuminarMobileNodeModel)
        {
            _rightPanelNavigationModel.SetView(NavigationToViewRightPanelEnum.Info);
        }
        else
        {
            _rightPanelNavigationModel.SetView(NavigationToViewRightPanelEnum.Develop);
        }
    }

    public void NavigateToGenXpandView()
    {
        // Fire-and-forget. Brush mode is exited before the module switch is awaited.
        NavigateToGenXpandViewAsync().DontAwait();
    }

    private async Task NavigateToGenXpandViewAsync()
    {
        await _navigationManager.ExitBrushModeAsync().FreeContext();
        await _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.GenerativeXpand).FreeContext();
    }

    /// <summary>
    /// Runs only while a preview is shown. When the background color changes, the same preview is
    /// stored again and a UI refresh is posted.
    /// </summary>
    public async Task UpdateColorContextAsync()
    {
        if (IsVisible && PreviewImage != null)
        {
            bool backgroundColorUpdated = await PreviewImage.UpdateColorContextAsync().FreeContext();
            if (backgroundColorUpdated)
            {
                OnPreviewColorContextUpdated(PreviewImage);
            }
        }
    }

    public DateTime GetImageDateTime()
    {
        // Falls back to today's date when the model is gone, for example after dispose.
        return DamModel?.CaptureTime ?? DateTime.Today;
    }

    public void SetSuperSelected(bool isSuperSelected)
    {
        IsSuperSelected = isSuperSelected;
    }

    public void EnqueueUpdatePreview()
    {
        // Does nothing when hidden or disposed. The new token source is not linked to the old one,
        // so loads already queued keep their earlier token.
        if (IsImageAvailable())
        {
            _cancellationTokenSource = new CancellationTokenSource();
            EnqueueGetPreview(GetNeededPreviewSize(), _cancellationTokenSource.Token);
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion

    #region Private methods
    private void Init()
    {
        _previewLoadOperationTokens = new ConcurrentDictionary<PreviewSizeEnum, LinkedListNode<PriorityQueueItem<Action>>>();
        // The trash check happens once at construction, so later node changes do not update this
        // flag.
        IsUserAttributesEnabled = _nodeManager.NodeNavigator.IsCurrentNodeTrash == false;
    }

    private void SetCurrentImage()
    {
        DamModel?.RaiseImageSelected();
    }

    private void GetPreview(CancellationToken token)
    {
        // Task.Run receives the same token, so a token cancelled before scheduling keeps
        // UpdatePreview from running at all.
        if (!token.IsCancellationRequested &&
            DamModel != null &&
            PreviewImage == null)
        {
            Task.Run(() => UpdatePreview(token), token);
        }
    }

    private void UpdatePreview(CancellationToken token)
    {
        // Checked again on the worker thread, because a preview may have arrived or the tile may
        // have been hidden since GetPreview ran.
        if (PreviewImage == null && token.IsCancellationRequested == false)
        {
            EnqueueGetDefaultPreview(token);
        }
    }

    /// <summary>
    /// A result is accepted when nothing is shown yet, when it is forced, when its state hash
    /// differs, or when its size has a higher enum order than the shown one, and only while the
    /// image is available. A same-hash, same-or-lower size result without the force flag is
    /// ignored.
    /// </summary>
    private bool IsNeedToUpdatePreview(IImagePreviewDataModel args) => (PreviewImage is null ||
           _displayedPreviewArgs is null ||
           args.IsForceUpdate ||
           _displayedPreviewArgs?.StateHash != args.StateHash ||
           _displayedPreviewArgs?.PreviewSize < args.PreviewSize) && IsImageAvailable();

    private PreviewSizeEnum GetNeededPreviewSize()
    {
        // Outside the gallery module the node-preview size is used; inside it, the gallery's
        // preferred size is used.
        if (!CheckIsInGalleryMode()) return PreviewSizeEnum.SizeImportNodePreview;
        return _galleryManager.PreferredPreviewSize;
    }

    private void OnPreviewColorContextUpdated(IPreviewImage preview)
    {
        SetPreview(preview);
        // The UI notification is posted through the dispatcher instead of being called directly.
        _uiDispatcher.BeginInvoke(UpdateUIPreview);
    }

    private void UpdateUIPreview()
    {
        // Cleared before the availability check, so a hidden tile does not keep a stale updating
        // flag.
        _isPreviewUpdating = false;
        if (IsImageAvailable() == false) return;

        _galleryImageModelBehavior?.UIPreviewUpdated();
    }

    private void SetPreview(IPreviewImage preview)
    {
        _previewImage = preview;
    }

    private bool CheckIsInGalleryMode()
    {
        return _navigationManager.IsCurrentModule(NavigationToViewEnum.Gallery);
    }

    private void EnqueueGetPreview(PreviewSizeEnum neededPreviewSize, CancellationToken token)
    {
        // A null dictionary means the object has been disposed.
        if (!IsImageAvailable() || _previewLoadOperationTokens is null) return;
        SubPriorityEnum priority = SubPriorityEnum.NormalPriority;
        // Folder imports raise preview loads to high priority.
        if (_imageAttributesManager.IsFoldersImporting)
            priority = SubPriorityEnum.HighPriority;

        LinkedListNode<PriorityQueueItem<Action>> operationToken =
            GetPreviewLoadOperationToken(neededPreviewSize);
        // Edited images go to the generating provider. An existing handle for the size is passed
        // in, so EnqueueTask first tries to re-prioritize it.
        if (!DamModel.IsOriginalState)
        {
            operationToken = EnqueueTask(_generatingPreviewTaskProvider, operationToken, neededPreviewSize, priority, token);
            SetPreviewLoadOperationToken(neededPreviewSize, operationToken);
        }
        else
        {
            operationToken = EnqueueTask(_commonPreviewTaskProvider, operationToken, neededPreviewSize, priority, token);
            SetPreviewLoadOperationToken(neededPreviewSize, operationToken);
        }
    }

    private LinkedListNode<PriorityQueueItem<Action>> GetPreviewLoadOperationToken(PreviewSizeEnum size)
    {
        _previewLoadOperationTokens.TryGetValue(size, out LinkedListNode<PriorityQueueItem<Action>> token);
        return token;
    }

    /// <summary>
    /// Picks the first preview to show. The small preview is used when the image is lost, edited,
    /// or already cached in memory or on disk; otherwise the thumbnail is used. For example, an
    /// unedited image with nothing cached gets the thumbnail from the common provider.
    /// </summary>
    private void EnqueueGetDefaultPreview(CancellationToken token)
    {
        IDAMImageModel model = DamModel;
        if (_disposed || token.IsCancellationRequested || model is null) return;
        SubPriorityEnum priority = SubPriorityEnum.LowPriority;

        var operationToken = _defaultLoadOperationToken;
        var isHigherPreviewInCache = _previewManager.IsPreviewInMemoryCache(model, PreviewSizeEnum.SizeImportSmallPreview) ||
                                     _previewManager.IsPreviewInDiskCache(model, PreviewSizeEnum.SizeImportSmallPreview);
        var defaultPreviewSize = model.IsLost || !model.IsOriginalState || isHigherPreviewInCache
            ? PreviewSizeEnum.SizeImportSmallPreview
            : PreviewSizeEnum.SizeImportThumbnail;

        // An edited image goes to the generating provider unless its small preview is already in
        // memory. A disk-cached copy alone still goes there, because the disk check does not take
        // part in this branch.
        if (!model.IsOriginalState && !_previewManager.IsPreviewInMemoryCache(model, PreviewSizeEnum.SizeImportSmallPreview))
        {
            operationToken = EnqueueTask(_generatingPreviewTaskProvider, 
                operationToken,
                defaultPreviewSize, 
                priority, 
                token);
            _defaultLoadOperationToken = operationToken;
        }
        else
        {
            operationToken = EnqueueTask(_commonPreviewTaskProvider,
                operationToken,
                defaultPreviewSize,
                priority,
                token);
            _defaultLoadOperationToken = operationToken;
        }
    }

    public void SetBehavior(IGalleryImageModelBehavior behavior)
    {
        _galleryImageModelBehavior = behavior;
    }

    void IDAMImageModelBehavior.ImageSelected()
    {
        _galleryImageModelBehavior?.ImageSelected();
    }

    void IDAMImageModelBehavior.ImageMultiSelected()
    {
        _galleryImageModelBehavior?.ImageMultiSelected();
    }

    void IDAMImageModelBehavior.ImageUnselected()
    {
        _galleryImageModelBehavior?.ImageUnselected();
    }

    /// <summary>
    /// While an update is flagged, the indicator stays on only if the shown preview's state hash
    /// differs from the model's current state. It turns off once the displayed preview already
    /// matches the edit.
    /// </summary>
    void IDAMImageModelBehavior.ImageStateChanged()
    {
        _galleryImageModelBehavior?.ImageStateChanged();
        if (_isPreviewUpdating)
        {
            var res = (_displayedPreviewArgs != null && _displayedPreviewArgs.StateHash != DamModel?.CurrentState?.Hash);
            _galleryImageModelBehavior?.ImagePreviewUpdating(res);
        }
    }

    void IDAMImageModelBehavior.ImagePreviewUpdating(bool isUpdating)
    {
        _isPreviewUpdating = isUpdating;
        // The flag is stored even when the image is unavailable, but the notification is forwarded
        // only for a visible tile.
        if (IsImageAvailable() == false) return;

        _galleryImageModelBehavior?.ImagePreviewUpdating(isUpdating);
    }

    void IDAMImageModelBehavior.AccessibilityChanged(bool accessibility)
    {
        _galleryImageModelBehavior?.AccessibilityChanged(accessibility);
    }

    void IDAMImageModelBehavior.AccessibilityUpdated()
    {
        _galleryImageModelBehavior?.AccessibilityUpdated();
    }

    void IDAMImageModelBehavior.PreviewUpdated(IImagePreviewDataModel args)
    {
        // Results whose hash differs from the model's current state are stale and are dropped by
        // the inner check.
        if (args is null) return;
        if (IsNeedToUpdatePreview(args))
        {
            if (DamModel?.CurrentState?.Hash == args.StateHash)
            {
                SetPreview(args.Preview);
                // Stores only the metadata, so the shown preview's size and hash can be compared
                // with later results.
                _displayedPreviewArgs = CreateDisplayedPreviewArgs(args);

                UpdateColorContextAsync().DontAwait();
                _uiDispatcher.BeginInvoke(UpdateUIPreview);

                var neededPreviewSize = GetNeededPreviewSize();
                // When a preview arrives at a size other than the one the view needs, and the
                // update is not a state-image update, a follow-up load is queued. For example, a
                // default thumbnail arriving in the gallery leads to a load at the preferred
                // gallery size.
                if (IsImageAvailable() &&
                    args.Preview != null &&
                    args.PreviewSize != neededPreviewSize &&
                    args.IsStateImageUpdate == false)
                {
                    var token = _cancellationTokenSource.Token;
                    EnqueueGetPreview(neededPreviewSize, token);
                }
            }
        }
    }


    void IDAMImageModelBehavior.RawJpgTypeChanged(RawJpgType rawJpgType)
    {
        _galleryImageModelBehavior?.RawJpgTypeChanged(rawJpgType);
    }

    void IDAMImageModelBehavior.RatingUpdated(int rating)
    {
        _galleryImageModelBehavior?.RatingUpdated(rating);
    }

    void IDAMImageModelBehavior.UpdateRawJpgAndVirtualCopyAttributes()
    {
        _galleryImageModelBehavior?.UpdateRawJpgAndVirtualCopyAttributes();
    }

    void IDAMImageModelBehavior.ColorUpdated(ImageColorType imageColorType)
    {
        _galleryImageModelBehavior?.ColorUpdated(imageColorType);
    }

    void IDAMImageModelBehavior.FlagUpdated(ImageFlagType imageFlagType)
    {
        _galleryImageModelBehavior?.FlagUpdated(imageFlagType);
    }

    void IDAMImageModelBehavior.UserAttributesUpdated()
    {
        _galleryImageModelBehavior?.UserAttributesUpdated();
    }

    private async Task SetImagePreviewAsync(PreviewSizeEnum neededPreviewSize,
        CancellationToken token)
    {
        // Availability is checked again after the await, because the tile may have been hidden
        // while the preview was loading.
        if (IsImageAvailable() == false) return;

        IImagePreviewDataModel preview = await _previewManager
            .GetPreviewAsync(DamModel, neededPreviewSize, token, false, false).FreeContext();
        if (preview != null && IsImageAvailable())
        {
            DamModel?.SetImagePreview(preview);
        }
    }

    private LinkedListNode<PriorityQueueItem<Action>> EnqueueTask(PriorityQueuedTaskProvider provider,
        LinkedListNode<PriorityQueueItem<Action>> operationToken,
        PreviewSizeEnum size,
        SubPriorityEnum priority,
        CancellationToken token)
    {
        // Reuses the queued task when one exists and its priority can be changed. Otherwise a new
        // task is added, and its handle is returned for the caller to store.
        if (operationToken is null || !provider.SetTaskPriority(operationToken, priority))
        {
            operationToken = provider.AddTask(() =>
            {
                // Wait(token) throws OperationCanceledException once the token is cancelled, which
                // ends the queued action early.
                SetImagePreviewAsync(size, token).Wait(token);
            }, priority);
        }

        return operationToken;
    }


    /// <summary>
    /// Detaches first so DAM callbacks stop, then releases the preview, cancels the token and
    /// cancels queued tasks. The queued tasks are cancelled before the handles are cleared, because
    /// clearing first would lose the handles needed to cancel them.
    /// </summary>
    private void ClearImage()
    {
        DamModel?.SetBehavior(null);
        _previewImage?.Dispose();
        SetPreview(null);
        _cancellationTokenSource?.Cancel();
        CancelOperationTokens();
        _displayedPreviewArgs = null;
        _defaultLoadOperationToken = null;
        _previewLoadOperationTokens?.Clear();
    }

    private void CancelOperationTokens()
    {
        // Only tasks whose data is not yet used are cancelled. The values are copied into a list
        // before the providers are called.
        var previewOperationTokens = _previewLoadOperationTokens?.Values.Where(x => x.Value.IsDataUsed == false).ToList();
        var defaultOperationToken = _defaultLoadOperationToken;
        if (defaultOperationToken?.Value.IsDataUsed == false)
        {
            // A handle does not record which provider holds it, so cancellation is sent to both.
            _commonPreviewTaskProvider.CancelTask(defaultOperationToken);
            _generatingPreviewTaskProvider.CancelTask(defaultOperationToken);
        }

        foreach (var operationToken in previewOperationTokens ?? Enumerable.Empty<LinkedListNode<PriorityQueueItem<Action>>>())
        {
            _commonPreviewTaskProvider.CancelTask(operationToken);
            _generatingPreviewTaskProvider.CancelTask(operationToken);
        }
    }

    private void SetPreviewLoadOperationToken(PreviewSizeEnum size, LinkedListNode<PriorityQueueItem<Action>> token)
    {
        // Both the add path and the update path store the new handle, replacing any earlier handle
        // for that size.
        _previewLoadOperationTokens?.AddOrUpdate(size, _ => token, (_, _) => token);
    }

    private static ImagePreviewDataModel CreateDisplayedPreviewArgs(IImagePreviewDataModel args)
    {
        // The preview image is passed as null; only the guid, size, hash and force flag are kept.
        return new ImagePreviewDataModel(args.ImageGuid, null, args.PreviewSize, args.StateHash, args.IsForceUpdate, false);
    }

    /// <summary>
    /// Used as the guard before every load and UI notification.
    /// </summary>
    private bool IsImageAvailable() => IsVisible && !_disposed && DamModel is not null;

    private void Dispose(bool disposing)
    {
        if (_disposed)
            return;
        if (disposing)
        {
            DamModel?.SetBehavior(null);
            // ClearImage runs before DamModel is set to null, because it needs the model to detach
            // itself.
            ClearImage();
            _galleryImageModelBehavior = null;
            _displayedPreviewArgs = null;
            DamModel = null;
            _cancellationTokenSource.Dispose();
            _previewLoadOperationTokens = null;
        }

        _disposed = true;
    }

    ~GalleryImageModel()
    {
        // The finalizer path releases nothing and only marks the object disposed.
        Dispose(false);
    }
    #endregion
}
