/*
 * Wraps one DAM image for display in the gallery and drives the loading of its preview while the
 * image is visible. When it becomes visible, it registers itself as the DAM model's behavior. It
 * then queues a DEFAULT-size preview load at secondary priority, or the currently needed size at
 * high priority, on a shared priority task queue. Loaded previews come back through
 * IDAMImageModelBehavior.PreviewUpdated, which decides whether to replace the shown preview,
 * refreshes the color context and UI, and queues the needed size if the shown one differs. Hiding
 * or disposing detaches the behavior, cancels the token and any queued loads whose data is not yet
 * used, and drops the preview. The other behavior callbacks are forwarded to the gallery-side
 * IGalleryImageModelBehavior.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Common.Core.Images.Base;
using Common.Core.Interfaces;
using Common.Core.Tasks;
using Common.Core.Tasks.OperationItems;
using Common.Core.Threading;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Extensions;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Gallery.Interfaces;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.DAM.Infrastructure.Interfaces;

// ReSharper disable TryCastAlwaysSucceeds
// ReSharper disable InconsistentlySynchronizedField

namespace Luminar.DAM.Gallery.Models
{
    public class GalleryImageModel : IGalleryImageModel, IDAMImageModelBehavior, IDisposable
    {
        /// <summary>
        /// Read by IsImageAvailable inside queued preview tasks as well as by UI-side calls;
        /// volatile so every read sees the latest write.
        /// </summary>
        private volatile bool _disposed;

        private readonly INodeManager _nodeManager;
        private readonly IPreviewManager _previewManager;

        /// <summary>
        /// Captured in Init from the constructing thread; UI refreshes and histogram generation are
        /// posted here with BeginInvoke.
        /// </summary>
        private Dispatcher _uiDispatcher;

        private readonly GalleryManager _galleryManager;

        private readonly PriorityQueuedTaskProvider _priorityTaskProvider;

        /// <summary>
        /// Metadata of the preview currently shown (size, state hash, force flag) without the image
        /// itself; null means nothing is shown yet, so any incoming preview is accepted.
        /// </summary>
        private IImagePreviewDataModel _displayedPreviewArgs;

        private IGalleryImageModelBehavior _galleryImageModelBehavior;

        private IPreviewImage _previewImage;

        /// <summary>
        /// Replaced on each visible notification and cancelled on hide, so preview requests started
        /// for an earlier visibility stop.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Queue node of the pending load task for each preview size, kept so that a repeated
        /// request can raise the priority of the existing task instead of queuing a duplicate.
        /// </summary>
        private ConcurrentDictionary<PreviewSizeEnum, LinkedListNode<PriorityQueueItem<Action>>> _previewLoadOperationTokens;
        /// <summary>
        /// Same role as the per-size map, but for the DEFAULT-size load queued at secondary
        /// priority.
        /// </summary>
        private LinkedListNode<PriorityQueueItem<Action>> _defaultLoadOperationToken;

        public IDAMImageModel DamModel { get; private set; }

        public bool IsPathAccessible => DamModel.GetIsPathAccessible();

        public string Guid => DamModel.Guid;

        public double AspectRatio => DamModel.AspectRatio;

        public string FileName => DamModel.GetFileName();

        public IPreviewImage PreviewImage => _previewImage;

        public bool IsSuperSelected { get; private set; }

        public bool IsUserAttributesEnabled { get; private set; }

        public bool IsMultiSelected { get; set; }

        public bool AllowDrag => _nodeManager.CurrentNode.CanDragImages;

        public bool IsVisible { get; private set; }

        /// <summary>
        /// Four dependencies are null-checked; the priority provider and behavior are stored as
        /// given. Init captures the current thread's dispatcher, so the constructing thread is the
        /// one that UI work is posted to.
        /// </summary>
        public GalleryImageModel(IDAMImageModel damModel, GalleryManager galleryManager, INodeManager nodeManager, IPreviewManager previewManager, PriorityQueuedTaskProvider priorityTaskProvider, IGalleryImageModelBehavior behavior)
        {
            _nodeManager = nodeManager.OrThrowIfNull(nameof(nodeManager));
            DamModel = damModel.OrThrowIfNull(nameof(damModel));
            _galleryManager = galleryManager.OrThrowIfNull(nameof(galleryManager));
            _previewManager = previewManager.OrThrowIfNull(nameof(previewManager));
            _cancellationTokenSource = new CancellationTokenSource();
            _priorityTaskProvider = priorityTaskProvider;
            _galleryImageModelBehavior = behavior;
            Init();
        }        

        public void NotifyImageVisible()
        {
            if (_disposed)
            {
                return;
            }
            // Nothing to do when already visible and the shown preview already has the needed
            // size; if visible but nothing is shown yet, it continues and re-requests, which bumps
            // the existing queued task.
            var needPreviewSize = GetNeededPreviewSize();
            if (IsVisible && _displayedPreviewArgs?.PreviewSize == needPreviewSize)
            {
                return;
            }
            IsVisible = true;
            try
            {
                // Makes DAM model callbacks such as PreviewUpdated reach this model; ClearImage
                // removes it again.
                DamModel.SetBehavior(this);
                // A fresh source, so that the cancel issued by an earlier hide does not affect the
                // loads queued now.
                _cancellationTokenSource = new CancellationTokenSource();
                var token = _cancellationTokenSource.Token;
                // With no preview yet, only the DEFAULT size is requested; PreviewUpdated then
                // queues the needed size once that preview arrives with a different size.
                if (PreviewImage == null)
                {
                    EnqueueGetDefaultPreview(token);
                }
                else
                {
                    if (_displayedPreviewArgs?.PreviewSize != GetNeededPreviewSize())
                    {
                        EnqueueGetPreview(needPreviewSize, token);
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        public void NotifyImageHided()
        {
            // Repeated hides, or hides after disposal, do nothing.
            if (IsVisible && !_disposed)
            {
                IsVisible = false;
                ClearImage();
            }
        }

        public bool CanNavigateToSingleImageView()
        {
            // False only when this image is already the gallery's currently selected model.
            return !DamModel.Equals(_galleryManager?.CurrentSelectedModel);
        }

        public void NavigateToSingleImageDevelopView()
        {
            // Raises selection on the DAM model before running the files Open command, which runs
            // only when its CanExecute allows.
            SetCurrentImage();
            var commandManager = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands;
            if (commandManager.Open.CanExecute())
            {
                commandManager.Open.Execute();
            }
        }

        public async Task UpdateColorContextAsync()
        {
            // Only a visible image with a preview is updated. Because of ConfigureAwait(false),
            // the continuation may run off the UI thread, so OnPreviewColorContextUpdated posts
            // the UI refresh to the dispatcher.
            if (IsVisible && PreviewImage != null)
            {
                if (await PreviewImage.UpdateColorContextAsync().ConfigureAwait(false))
                {
                    OnPreviewColorContextUpdated(PreviewImage);
                }
            }
        }

        public DateTime GetImageDateTime()
        {
            return DamModel.CaptureTime;
        }

        public void SetSuperSelected(bool isSuperSelected)
        {
            IsSuperSelected = isSuperSelected;
            // Posted even when deselecting; GenerateHistogram checks IsSuperSelected itself, so
            // that post does nothing.
            _uiDispatcher.BeginInvoke(GenerateHistogram);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Init()
        {
            _previewLoadOperationTokens = new ConcurrentDictionary<PreviewSizeEnum, LinkedListNode<PriorityQueueItem<Action>>>();
            _uiDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            // Fixed at construction: user attributes are disabled when the current node is the
            // trash.
            IsUserAttributesEnabled = !_nodeManager.NodeNavigator.IsCurrentNodeTrash;
        }

        private void SetCurrentImage()
        {
            DamModel.RaiseImageSelected();
        }

        private bool IsNeedToUpdatePreview(IImagePreviewDataModel args)
        {
            // Local copy because ClearImage can null the field between the checks.
            var displayedPreviewArgs = _displayedPreviewArgs;
            // Replace when nothing is shown, when forced, when the state hash changed, or when the
            // incoming size compares greater as an enum value. For example, the same size with the
            // same hash and no force is ignored.
            var isNeedToUpdate = PreviewImage == null
                                 || displayedPreviewArgs == null
                                 || args.IsForceUpdate
                                 || displayedPreviewArgs.StateHash != args.StateHash
                                 || displayedPreviewArgs.PreviewSize < args.PreviewSize;
            return isNeedToUpdate && IsImageAvailable();
        }

        private PreviewSizeEnum GetNeededPreviewSize()
        {
            // Outside the gallery module a fixed single-image size is used; inside it, the gallery
            // manager's preferred size.
            if (!CheckIsInGalleryMode())
            {
                return PreviewSizeEnum.PREVIEW_SIZE_150_SINGLE_IMAGE;
            }
            return _galleryManager.PreferredPreviewSize;
        }

        private void OnPreviewColorContextUpdated(IPreviewImage preview)
        {
            SetPreview(preview);
            _uiDispatcher.BeginInvoke(UpdateUIPreview);
        }

        private void UpdateUIPreview()
        {
            // Checked again on the dispatcher, because the image may have been hidden or disposed
            // between the post and this run.
            if (IsImageAvailable())
            {
                GenerateHistogram();        
                _galleryImageModelBehavior?.UIPreviewUpdated();
            }
        }

        private void SetPreview(IPreviewImage preview)
        {
            _previewImage = preview;
        }

        private static bool CheckIsInGalleryMode()
        {
            return NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.DAM_GALLERY);
        }

        private void EnqueueGetPreview(PreviewSizeEnum neededPreviewSize, CancellationToken token)
        {
            // A hidden or disposed image queues nothing.
            if (!IsImageAvailable()) return;
            var taskNode = GetPreviewLoadOperationToken(neededPreviewSize);
            // An existing node for this size is raised to HIGH; a new task is added only when
            // there is no node or SetTaskPriority returns false, and its node replaces the
            // recorded one.
            if (taskNode == null || !_priorityTaskProvider.SetTaskPriority(taskNode, SubPriorityEnum.HIGH))
            {
                taskNode = _priorityTaskProvider.AddTask(async () => await SetImagePreviewAsync(neededPreviewSize, token), SubPriorityEnum.HIGH);
                SetPreviewLoadOperationToken(neededPreviewSize, taskNode);
            }
        }

        public LinkedListNode<PriorityQueueItem<Action>> GetPreviewLoadOperationToken(PreviewSizeEnum size)
        {
            // Returns null when no task was recorded for this size.
            _previewLoadOperationTokens.TryGetValue(size, out var token);
            return token;
        }

        private void EnqueueGetDefaultPreview(CancellationToken token)
        {
            if (_disposed)
            {
                return;
            }
            var tmpDefaultToken = _defaultLoadOperationToken;
            // Same reuse-or-add pattern as EnqueueGetPreview, but at SECONDARY priority and for
            // the single DEFAULT slot.
            if (tmpDefaultToken == null || !_priorityTaskProvider.SetTaskPriority(tmpDefaultToken, SubPriorityEnum.SECONDARY))
            {
                tmpDefaultToken = _priorityTaskProvider.AddTask(async () => await SetImagePreviewAsync(PreviewSizeEnum.DEFAULT, token), SubPriorityEnum.SECONDARY);
                _defaultLoadOperationToken = tmpDefaultToken;
            }
        }

        public void SetBehavior(IGalleryImageModelBehavior behavior)
        {
            _galleryImageModelBehavior = behavior;
        }

        #region Implementation of IDAMImageModelBehavior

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

        void IDAMImageModelBehavior.ImageStateChanged()
        {
            _galleryImageModelBehavior?.ImageStateChanged();
        }

        void IDAMImageModelBehavior.AccessibilityChanged(bool accessibility)
        {
            _galleryImageModelBehavior?.AccessibilityChanged(accessibility);
        }

        void IDAMImageModelBehavior.AspectRatioChanged()
        {
            _galleryImageModelBehavior?.AspectRatioChanged();
        }

        void IDAMImageModelBehavior.PreviewUpdated(IImagePreviewDataModel args)
        {
            // A null argument is ignored; an accepted preview is stored, its metadata is copied,
            // the color context is refreshed without waiting, and the UI refresh is posted.
            if (args == null)
            {
                return;
            }

            if (IsNeedToUpdatePreview(args))
            {
                SetPreview(args.Preview);
                _displayedPreviewArgs = CreateDisplayedPreviewArgs(args);
                GlobalTaskExtensions.DontAwait(UpdateColorContextAsync());
                _uiDispatcher.BeginInvoke(UpdateUIPreview);

                // When the preview just shown is not the needed size (for example DEFAULT in
                // gallery mode), the needed size is queued using the current visibility's token.
                var neededPreviewSize = GetNeededPreviewSize();
                if (IsImageAvailable()
                    && args.Preview != null
                    && args.PreviewSize != neededPreviewSize)
                {
                    var token = _cancellationTokenSource.Token;
                    EnqueueGetPreview(neededPreviewSize, token);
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

        void IDAMImageModelBehavior.ColorUpdated(ImageColorType imageColorType)
        {
            _galleryImageModelBehavior?.ColorUpdated(imageColorType);
        }

        void IDAMImageModelBehavior.FlagUpdated(ImageFlagType imageFlagType)
        {
            _galleryImageModelBehavior?.FlagUpdated(imageFlagType);
        }

        #endregion

        private async Task SetImagePreviewAsync(PreviewSizeEnum neededPreviewSize, CancellationToken token)
        {
            // Availability is checked before and after the await, because the image may be hidden
            // or disposed while the request runs.
            if (!IsImageAvailable())
            {
                return;
            }
            var args = await _previewManager.GetPreviewAsync(DamModel, neededPreviewSize, token, false);
            if (args != null && IsImageAvailable())
            {
                // The result is handed to the DAM model rather than being set here directly.
                DamModel?.SetImagePreview(args);
            }
        }

        private void ClearImage()
        {
            // Detached first so that loads finishing during cleanup no longer call back into this
            // model.
            DamModel?.SetBehavior(null);
            SetPreview(null);
            _cancellationTokenSource?.Cancel();
            // Runs before the token fields and map are cleared, because it reads them to find the
            // nodes to cancel.
            CancelOperationTokens();
            _displayedPreviewArgs = null;
            _defaultLoadOperationToken = null;
            _previewLoadOperationTokens?.Clear();
        }

        private void CancelOperationTokens()
        {
            // Only nodes whose IsDataUsed is false are cancelled; the list is snapshotted before
            // cancelling.
            var previewLoadOperationTokens = _previewLoadOperationTokens?.Values.Where(x => !x.Value.IsDataUsed).ToList();
            var defaultLoadOperationToken = _defaultLoadOperationToken;
            // A null default node yields null ?? false, so no cancel is attempted.
            if (!defaultLoadOperationToken?.Value.IsDataUsed ?? false)
            {
                _priorityTaskProvider.CancelTask(defaultLoadOperationToken);
            }

            foreach (var node in previewLoadOperationTokens ?? Enumerable.Empty<LinkedListNode<PriorityQueueItem<Action>>>())
            {
                _priorityTaskProvider.CancelTask(node);
            }
        }

        private void SetPreviewLoadOperationToken(PreviewSizeEnum size, LinkedListNode<PriorityQueueItem<Action>> token)
        {
            // Any node already recorded for the same size is overwritten.
            _previewLoadOperationTokens.AddOrUpdate(size, _ => token, (_, __) => token);
        }

        private static ImagePreviewDataModel CreateDisplayedPreviewArgs(IImagePreviewDataModel args)
        {
            // The preview image is passed as null, so only the metadata used by
            // IsNeedToUpdatePreview is kept.
            return new ImagePreviewDataModel(args.ImageGuid, null, args.PreviewSize, args.StateHash, args.IsForceUpdate);
        }

        private void GenerateHistogram()
        {
            // Runs only in gallery mode, for the super-selected image, with a preview that is not
            // disposed.
            if (CheckIsInGalleryMode() && IsSuperSelected && (PreviewImage != null && PreviewImage.IsDisposed == false))
            {
                _galleryManager.GenerateHistogram(PreviewImage);
            }
        }

        private bool IsImageAvailable()
        {
            // False after hide, after disposal, or once DamModel is cleared; every preview load
            // and UI refresh is gated on it.
            return IsVisible && !_disposed && DamModel != null;
        }

        private void Dispose(bool disposing)
        {
            // A second Dispose call returns immediately.
            if (_disposed)
            {
                return;
            }

            // Managed cleanup happens only on the explicit Dispose path; the finalizer path only
            // sets the flag. ClearImage runs before DamModel is nulled because it uses it, and the
            // token source is disposed after ClearImage has cancelled it.
            if (disposing)
            {
                DamModel.SetBehavior(null);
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
            Dispose(false);
        }
    }
}
