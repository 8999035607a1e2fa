/*
 * Each call wraps its action in a PauseOperation on the clone-and-stamp processing.
 * ProcessingManager creates that processing on first use as a copy of the main processing. Setting
 * calls discard their task. Stroke, preview and cancel calls return it and queue a render right
 * after, so callers can await the action but not the render.
 * CreateMiplCloneAndStampControllerAsync comes first: it records IDLayer and queues controller
 * creation ahead of the other calls.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Common.Core.Interfaces;
using Common.Core.Operations;
using Common.Core.Processing.RenderSettings;
using MiplWrapper;

namespace Common.Core.Managers
{
    /// <summary>
    /// Clones part of the image onto a layer with the brush: each action runs on the document's clone-and-stamp processing, and the view is rendered after the actions that change it.
    /// </summary>
    public class CloneAndStampManager
    {
        private readonly IProcessingManager _processingManager;
        private readonly IImageStorage _imageStorage;
        private readonly CloneAndStampSettingsHelper _settingsHelper = new CloneAndStampSettingsHelper();

        public CloneAndStampManager(IProcessingManager processingManager, IImageStorage imageStorage)
        {
            _processingManager = processingManager ?? throw new ArgumentNullException(nameof(processingManager));
            _imageStorage = imageStorage ?? throw new ArgumentNullException(nameof(imageStorage));
        }

        /// <summary>
        /// The layer the stamps are painted on.
        /// </summary>
        public uint IDLayer { get; private set; }

        public Task CreateMiplCloneAndStampControllerAsync(uint layerID)
        {
            IDLayer = layerID;
            // Returns the task, so the caller can wait until controller creation has run before
            // sending settings or strokes.
            return Run(processing => processing.CreateMiplCloneAndStampController(layerID), false);
        }

        /// <summary>
        /// The task is discarded, so callers can't observe when a setting call completes or whether
        /// it failed.
        /// </summary>
        public void SetBrushSetting(BrushSettingWrapper brushSetting) => _ = Run(processing => processing.SetCloneAndStampBrushSetting(brushSetting), false);

        public void SetBrushMode(BrushModeEnum brushMode) => _ = Run(processing => processing.SetCloneAndStampBrushMode(brushMode), false);

        public void SetClonePoint(Point point) => _ = Run(processing => processing.SetClonePoint(point), false);

        public void SetStampPoint(Point point) => _ = Run(processing => processing.SetStampPoint(point), false);

        public void StartBrush() => _ = Run(processing => processing.StartCloneAndStampBrush(), false);

        /// <summary>
        /// The returned task belongs to the stroke operation; the render queued after it is not
        /// awaited.
        /// </summary>
        public Task StrokeAsync(Point point) => Run(processing => processing.StrokeCloneAndStamp(point), true);

        public Task PreviewAsync(Point point) => Run(processing => processing.PreviewCloneAndStamp(point), true);

        public Task CancelPreviewAsync() => Run(processing => processing.CancelPreviewCloneAndStamp(), true);

        public Task CancelBrushAsync() => Run(processing => processing.CancelCloneAndStampBrush(), true);

        /// <summary>
        /// Finishes the strokes and hands the stamped result to the action, when one is given.
        /// </summary>
        public void FinishBrush(Action<BitmapSource> action)
        {
            // The finish task is discarded, so nothing tells the caller when the action has been
            // invoked.
            _ = _processingManager.EnqueueOperationCloneAndStampAsync(new PauseOperation<bool>(processing =>
            {
                processing.FinishCloneAndStampBrush();
                // The action runs inside the queued operation, after FinishCloneAndStampBrush. If
                // GetCloneAndStampFullResult returns null, the action receives null.
                if (action != null)
                {
                    action(processing.GetCloneAndStampFullResult()?.GetImage());
                }

                return true;
            }));
            // Queued unconditionally after the finish operation, on the same clone-and-stamp
            // processing.
            Render();
        }

        private Task Run(Action<IProcessingExtended> action, bool isRender)
        {
            // PauseOperation<bool> carries a plain action; the true result only lets the task
            // complete.
            var task = _processingManager.EnqueueOperationCloneAndStampAsync(new PauseOperation<bool>(processing =>
            {
                action(processing);
                return true;
            }));
            if (isRender)
            {
                Render();
            }

            return task;
        }

        private void Render()
        {
            // Goes through the clone-and-stamp processing. If the mode was left, that recreates a
            // copy from main; during shutdown it falls back to main. The render task is dropped.
            _processingManager.AddRenderOperationCloneAndStampAsync(_settingsHelper.CreateRenderSetting(_imageStorage.ImageState));
        }
    }
}
