/*
 * Gallery item for a web-page image that loads previews only while the item is shown and drops
 * them when it is hidden. NotifyImageVisible registers the item as its DAM model's behavior. It
 * then starts a direct Size300 fetch and queues further loads on one of two priority task
 * providers: the generating one for edited images, the common one for original-state images.
 * Previews that come back through the PreviewUpdated callback are kept only if their state hash
 * matches the model's current state, and UI refreshes are posted to the dispatcher captured at
 * construction. Queue nodes are kept (one per size, plus one default node) so they can be
 * re-prioritised or cancelled by ClearImage on hide and dispose.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Common.Core.Tasks;
using Common.Core.Tasks.OperationItems;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces.Managers;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Gallery;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Gallery.Models
{
    internal class WebPagesImageModel : IGalleryImageModel, IPreviewGalleryImageModel, IDAMImageModelBehavior, IDisposable
    {
        #region Fields

        /// <summary>
        /// Volatile so that queued worker threads read the latest value written by Dispose.
        /// </summary>
        private volatile bool _disposed;
        private readonly IPreviewManager _previewManager;
        /// <summary>
        /// Captured in Init from the constructing thread; every UI callback is posted to this
        /// dispatcher.
        /// </summary>
        private Dispatcher _uiDispatcher;
        /// <summary>
        /// Used for original-state images; the generating provider below is used when the model is
        /// not in its original state.
        /// </summary>
        private readonly PriorityQueuedTaskProvider _commonPreviewTaskProvider;
        private readonly PriorityQueuedTaskProvider _generatingPreviewTaskProvider;
        /// <summary>
        /// Replaced on each visible or enqueue call; ClearImage cancels whichever source is current
        /// at that moment.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Copy of the last accepted preview args, without the image, used for the hash and size
        /// comparisons in IsNeedToUpdatePreview and ImageStateChanged.
        /// </summary>
        private IImagePreviewDataModel _displayedPreviewArgs;
        private IGalleryImageModelBehavior _galleryImageModelBehavior;
        private readonly INavigationManager _navigationManager;
        private IPreviewImage _previewImage;
        /// <summary>
        /// One queue node per size, so a repeat request re-prioritises the queued task instead of
        /// adding another one.
        /// </summary>
        private ConcurrentDictionary<PreviewSizeEnum, LinkedListNode<PriorityQueueItem<Action>>> _previewLoadOperationTokens;
        private LinkedListNode<PriorityQueueItem<Action>> _defaultLoadOperationToken;
        /// <summary>
        /// Set by the ImagePreviewUpdating callback and cleared by UpdateUIPreview.
        /// </summary>
        private bool _isPreviewUpdating;

        #endregion

        #region Properties

        public IDAMImageModel DamModel { get; private set; }

        /// <summary>
        /// Not null-conditional like Guid and FileName, so this throws once Dispose has set
        /// DamModel to null.
        /// </summary>
        public bool IsImageAccessible => DamModel.GetIsImageAccessible();

        public string Guid => DamModel?.Guid ?? string.Empty;

        public string FileName => DamModel?.GetFileName();

        public IPreviewImage PreviewImage => _previewImage;

        public bool IsSuperSelected { get; private set; }

        public bool IsUserAttributesEnabled { get; private set; }

        public bool IsMultiSelected { get; set; }

        public bool AllowDrag => true;

        public bool IsVisible { get; private set; }

        #endregion

        #region Constructor

        public WebPagesImageModel(
            IDAMImageModel damModel,
            IPreviewManager previewManager,
            PriorityQueuedTaskProvider commonPreviewTaskProvider,
            PriorityQueuedTaskProvider generatingPreviewTaskProvider,
            IGalleryImageModelBehavior behavior,
            INavigationManager navigationManager)
        {
            // Only damModel and previewManager are null-checked; the providers, behavior and
            // navigation manager are stored as given.
            DamModel = damModel.OrThrowIfNull(nameof(damModel));
            _previewManager = previewManager.OrThrowIfNull(nameof(previewManager));
            _cancellationTokenSource = new CancellationTokenSource();
            _commonPreviewTaskProvider = commonPreviewTaskProvider;
            _generatingPreviewTaskProvider = generatingPreviewTaskProvider;
            _galleryImageModelBehavior = behavior;
            _navigationManager = navigationManager;

            // Init captures Dispatcher.CurrentDispatcher, so the object must be built on the
            // thread whose dispatcher should receive UI updates.
            Init();
        }

        #endregion

        #region Public Methods

        public void NotifyImageVisible()
        {
            if (_disposed) return;
            // An existing preview means loading already happened, so nothing is restarted.
            if (_previewImage is not null) return;

            if (!IsVisible)
            {
                IsVisible = true;

                try
                {
                    // Routes DAM callbacks to this item; ClearImage unregisters it again.
                    DamModel?.SetBehavior(this);
                    _cancellationTokenSource = new CancellationTokenSource();
                    // The task is discarded, so the catch below only sees exceptions thrown
                    // synchronously before its first await.
                    _ = SetImagePreviewAsync(PreviewSizeEnum.Size300, _cancellationTokenSource.Token);

                    // EnqueueUpdatePreview creates yet another source, so the token passed on the
                    // next line comes from that newer source.
                    EnqueueUpdatePreview();
                    GetPreview(_cancellationTokenSource.Token);
                }
                catch (OperationCanceledException)
                {
                    // Ignore cancellations
                }
            }
        }

        /// <summary>
        /// Tells the UI behavior that no update is in progress before hiding, then ClearImage drops
        /// the preview and pending work.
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

        public bool CanNavigateToSingleImageView() => false;

        public bool CanNavigateToDevelopView() => false;

        public void NavigateToSingleImage()
        {
            //no-op
        }

        public void NavigateToSingleImageDevelopView()
        {
            //no-op
        }

        public void NavigateToGenXpandView()
        {
            //no-op
        }

        /// <summary>
        /// Does nothing while hidden or without a preview; the UI is refreshed only when the
        /// color-context update reports true.
        /// </summary>
        public async Task UpdateColorContextAsync()
        {
            if (IsVisible && PreviewImage is not null)
            {
                if (await PreviewImage.UpdateColorContextAsync().FreeContext())
                {
                    OnPreviewColorContextUpdated(PreviewImage);
                }
            }
        }

        public DateTime GetImageDateTime()
        {
            // Falls back to today when DamModel is null (after Dispose) or has no capture time.
            return DamModel?.CaptureTime ?? DateTime.Today;
        }

        public void SetSuperSelected(bool isSuperSelected)
        {
            //no-op
        }

        /// <summary>
        /// Runs only while the item is visible, not disposed and has a model; the requested size is
        /// always Size300.
        /// </summary>
        public void EnqueueUpdatePreview()
        {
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

        #region Private Methods

        private void Init()
        {
            _previewLoadOperationTokens = new ConcurrentDictionary<PreviewSizeEnum, LinkedListNode<PriorityQueueItem<Action>>>();
            _uiDispatcher = Dispatcher.CurrentDispatcher;
        }

        private void SetCurrentImage()
        {
            DamModel?.RaiseImageSelected();
        }

        private void GetPreview(CancellationToken token)
        {
            UpdatePreview();
        }

        /// <summary>
        /// Queues the default load only while no preview exists, and stops once the current source
        /// is cancelled.
        /// </summary>
        private void UpdatePreview()
        {
            if (_cancellationTokenSource.IsCancellationRequested)
                return;

            if (PreviewImage == null)
                EnqueueGetDefaultPreview(_cancellationTokenSource.Token);
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, IsImageAvailable gates only the size clause.
        /// For example, with the same hash and a displayed size lower than the incoming one, the
        /// result is true; with the same hash and the same size, it is false unless forced.
        /// </summary>
        private bool IsNeedToUpdatePreview(IImagePreviewDataModel args)
        {
            return PreviewImage is null
                   || _displayedPreviewArgs is null
                   || args.IsForceUpdate
                   || _displayedPreviewArgs?.StateHash != args.StateHash
                   || _displayedPreviewArgs?.PreviewSize < args.PreviewSize && IsImageAvailable();
        }

        private PreviewSizeEnum GetNeededPreviewSize() => PreviewSizeEnum.Size300;


        /// <summary>
        /// Stores the preview, then posts the refresh to the captured dispatcher because this can
        /// run off the UI thread after the awaited call.
        /// </summary>
        private void OnPreviewColorContextUpdated(IPreviewImage preview)
        {
            SetPreview(preview);

            _uiDispatcher.BeginInvoke(new Action(UpdateUIPreview));
        }

        /// <summary>
        /// Runs on the dispatcher and notifies the behavior only if the item is still visible and
        /// alive.
        /// </summary>
        private void UpdateUIPreview()
        {
            _isPreviewUpdating = false;

            if (IsImageAvailable())
            {
                _galleryImageModelBehavior?.UIPreviewUpdated();
            }
        }

        private void SetPreview(IPreviewImage preview)
        {
            _previewImage = preview;
        }

        /// <summary>
        /// Both branches use Priority4 and differ only in the provider, chosen by IsOriginalState;
        /// the stored node for the size is replaced.
        /// </summary>
        private void EnqueueGetPreview(PreviewSizeEnum neededPreviewSize, CancellationToken token)
        {
            if (!IsImageAvailable() || _previewLoadOperationTokens is null)
                return;

            var priority = SubPriorityEnum.Priority4;
            // A null result makes EnqueueTask add a new task instead of re-prioritising an
            // existing one.
            var operationToken = GetPreviewLoadOperationToken(neededPreviewSize);
            if (!DamModel.IsOriginalState)
            {
                operationToken = EnqueueTask(_generatingPreviewTaskProvider, operationToken, neededPreviewSize, priority, token); // Generating
                SetPreviewLoadOperationToken(neededPreviewSize, operationToken);
            }
            else
            {
                operationToken = EnqueueTask(_commonPreviewTaskProvider, operationToken, neededPreviewSize, priority, token); // Original
                SetPreviewLoadOperationToken(neededPreviewSize, operationToken);
            }
        }

        private LinkedListNode<PriorityQueueItem<Action>> GetPreviewLoadOperationToken(PreviewSizeEnum size)
        {
            _previewLoadOperationTokens.TryGetValue(size, out var operationToken);
            return operationToken;
        }

        private void EnqueueGetDefaultPreview(CancellationToken token)
        {
            if (_disposed) return;

            // Default loads use Priority2, while follow-up loads in EnqueueGetPreview use
            // Priority4.
            var priority = SubPriorityEnum.Priority2;
            var defaultToken = _defaultLoadOperationToken;
            // For example, an edited image that is not lost gets Size300, and an unedited, present
            // image gets Size120.
            var size = DamModel.IsLost
                || !DamModel.IsOriginalState
                ? PreviewSizeEnum.Size300
                : PreviewSizeEnum.Size120;

            // An edited image whose Size300 preview is already in the memory cache goes to the
            // common provider instead.
            if (!DamModel.IsOriginalState
                && !_previewManager.IsPreviewInMemoryCache(DamModel, PreviewSizeEnum.Size300))
            {
                // Generating
                defaultToken = EnqueueTask(_generatingPreviewTaskProvider, defaultToken, size, priority, token);
                _defaultLoadOperationToken = defaultToken;
            }
            else
            {
                // Original
                defaultToken = EnqueueTask(_commonPreviewTaskProvider, defaultToken, size, priority, token);
                _defaultLoadOperationToken = defaultToken;
            }
        }

        #endregion

        #region IDAMImageModelBehavior Members

        public void SetBehavior(IGalleryImageModelBehavior behavior)
        {
            _galleryImageModelBehavior = behavior;
        }

        void IDAMImageModelBehavior.ImageStateChanged()
        {
            _galleryImageModelBehavior?.ImageStateChanged();

            // While an update is flagged, the item reports "updating" only if the displayed
            // preview's hash differs from the model's current state hash.
            if (_isPreviewUpdating)
            {
                var isUpdating = _displayedPreviewArgs != null && _displayedPreviewArgs.StateHash != DamModel.CurrentState?.Hash;
                _galleryImageModelBehavior?.ImagePreviewUpdating(isUpdating);
            }
        }

        void IDAMImageModelBehavior.ImagePreviewUpdating(bool isUpdating)
        {
            // The flag is always stored, but it is forwarded only when the item is available.
            _isPreviewUpdating = isUpdating;
            if (IsImageAvailable())
            {
                _galleryImageModelBehavior?.ImagePreviewUpdating(isUpdating);
            }
        }

        void IDAMImageModelBehavior.PreviewUpdated(IImagePreviewDataModel args)
        {
            if (args is null)
                return;

            if (IsNeedToUpdatePreview(args))
            {
                // Previews rendered for an older state are dropped even when IsNeedToUpdatePreview
                // accepted them.
                if (DamModel.CurrentState?.Hash == args.StateHash)
                {
                    SetPreview(args.Preview);
                    // The stored copy gets a null preview, so it carries only guid, size, hash and
                    // the force flag.
                    _displayedPreviewArgs = CreateDisplayedPreviewArgs(args);
                    // Not awaited; if the color context changes, OnPreviewColorContextUpdated
                    // posts a second UI refresh.
                    UpdateColorContextAsync().DontAwait();

                    _uiDispatcher.BeginInvoke(new Action(UpdateUIPreview));

                    var neededPreviewSize = GetNeededPreviewSize();
                    // For example, a Size120 preview that is not a state-image update triggers a
                    // Size300 request; once the Size300 preview arrives, the sizes match and
                    // nothing more is queued.
                    if (IsImageAvailable() && args.Preview != null && args.PreviewSize != neededPreviewSize && !args.IsStateImageUpdate)
                    {
                        var token = _cancellationTokenSource.Token;
                        EnqueueGetPreview(neededPreviewSize, token);
                    }
                }
            }
        }

        void IDAMImageModelBehavior.ImageSelected() { /* no-op */ }
        void IDAMImageModelBehavior.ImageMultiSelected() { /* no-op */ }
        void IDAMImageModelBehavior.ImageUnselected() { /* no-op */ }
        void IDAMImageModelBehavior.AccessibilityChanged(bool accessibility) { /* no-op */ }
        void IDAMImageModelBehavior.AccessibilityUpdated() { /* no-op */ }
        void IDAMImageModelBehavior.RawJpgTypeChanged(RawJpgType rawJpgType) { /* no-op */ }
        void IDAMImageModelBehavior.RatingUpdated(int rating) { /* no-op */ }
        void IDAMImageModelBehavior.UpdateRawJpgAndVirtualCopyAttributes() { /* no-op */ }
        void IDAMImageModelBehavior.UserAttributesUpdated() { /* no-op */ }
        void IDAMImageModelBehavior.ColorUpdated(ImageColorType imageColorType) { /* no-op */ }
        void IDAMImageModelBehavior.FlagUpdated(ImageFlagType imageFlagType) { /* no-op */ }

        #endregion

        #region IPreviewGalleryImageModel Members

        private async Task SetImagePreviewAsync(PreviewSizeEnum neededPreviewSize, CancellationToken token)
        {
            if (!IsImageAvailable())
                return;

            // Availability is checked again after the await, because the item may have been hidden
            // or disposed meanwhile.
            var args = await _previewManager.GetPreviewAsync(DamModel, neededPreviewSize, token).FreeContext();
            if (args is not null && IsImageAvailable())
            {
                DamModel?.SetImagePreview(args);
            }
        }

        private LinkedListNode<PriorityQueueItem<Action>> EnqueueTask(
            PriorityQueuedTaskProvider provider,
            LinkedListNode<PriorityQueueItem<Action>> operationToken,
            PreviewSizeEnum size,
            SubPriorityEnum priority,
            CancellationToken token)
        {
            // Reuses the queued node when the provider accepts the new priority. Otherwise it adds
            // a task that blocks its worker until the async load ends; Wait(token) throws
            // OperationCanceledException once the token is cancelled.
            if (operationToken is null || !provider.SetTaskPriority(operationToken, priority))
                operationToken = provider.AddTask(() => SetImagePreviewAsync(size, token).Wait(token), priority);

            return operationToken;
        }

        #endregion

        /// <summary>
        /// Resets everything NotifyImageVisible checks, in particular setting the preview to null,
        /// so the next visible call starts loading again.
        /// </summary>
        private void ClearImage()
        {
            DamModel?.SetBehavior(null);
            SetPreview(null);

            _cancellationTokenSource?.Cancel();

            CancelOperationTokens();
            _displayedPreviewArgs = null;
            _defaultLoadOperationToken = null;
            _previewLoadOperationTokens?.Clear();
        }

        private void CancelOperationTokens()
        {
            // The node snapshot is taken before ClearImage empties the dictionary; nodes whose
            // data is already used are skipped.
            var previewLoadOperationTokens = _previewLoadOperationTokens?
                .Values
                .Where(x => !x.Value.IsDataUsed)
                .ToList();

            var defaultLoadOperationToken = _defaultLoadOperationToken;
            // A null default node falls to true and is skipped.
            if (!(defaultLoadOperationToken?.Value.IsDataUsed ?? true))
            {
                // Cancelled on both providers because the node does not record which provider
                // queued it.
                _commonPreviewTaskProvider.CancelTask(defaultLoadOperationToken);
                _generatingPreviewTaskProvider.CancelTask(defaultLoadOperationToken);
            }
            foreach (var operationToken in previewLoadOperationTokens ?? Enumerable.Empty<LinkedListNode<PriorityQueueItem<Action>>>())
            {
                _commonPreviewTaskProvider.CancelTask(operationToken);
                _generatingPreviewTaskProvider.CancelTask(operationToken);
            }
        }

        private void SetPreviewLoadOperationToken(PreviewSizeEnum size, LinkedListNode<PriorityQueueItem<Action>> token)
        {
            // Overwrites any node stored for the size, so only the latest one can be cancelled.
            _previewLoadOperationTokens?.AddOrUpdate(size, _ => token, (_, __) => token);
        }

        private static ImagePreviewDataModel CreateDisplayedPreviewArgs(IImagePreviewDataModel args)
        {
            return new ImagePreviewDataModel(args.ImageGuid, null, args.PreviewSize, args.StateHash, args.IsForceUpdate);
        }

        private bool IsImageAvailable()
        {
            return IsVisible && !_disposed && DamModel is not null;
        }

        private void Dispose(bool disposing)
        {
            // A repeated Dispose, or the finalizer after an explicit Dispose, returns here.
            if (_disposed)
                return;

            if (disposing)
            {
                DamModel?.SetBehavior(null);

                // Must run before DamModel is set to null, since ClearImage unregisters from the
                // model.
                ClearImage();

                _galleryImageModelBehavior = null;
                _displayedPreviewArgs = null;
                DamModel = null;

                // Disposed after ClearImage has cancelled it; on the finalizer path only the flag
                // is set.
                _cancellationTokenSource.Dispose();
                _previewLoadOperationTokens = null;
            }

            _disposed = true;
        }

        ~WebPagesImageModel()
        {
            Dispose(false);
        }
    }
}
