/*
 * Every brush call becomes an operation on the zoom processing, queued in the order the calls
 * arrive. Calls that change what the view shows also queue a zoom render built from the current
 * image state. Renders requested between BeginUpdate and EndUpdate are skipped, and EndUpdate
 * issues one render at the end, so a batch of settings costs a single render.
 * CreateMiplBrushController comes first, so that the controller operation sits in the queue ahead
 * of settings and strokes.
 */
using System;
using System.Windows;
using Common.Core.Interfaces;
using Common.Core.Operations;
using Common.Core.Operations.Brush;
using Common.Core.Operations.Mask;
using Common.Core.Processing.RenderSettings;
using Common.Infrastructure.Models.FlipRotate;
using MiplWrapper;

namespace Common.Core.Managers
{
    /// <summary>
    /// Paints a layout's mask with the brush and gradients: each action is queued on the document's zoom processing, and the zoomed view is rendered after it unless updates are held back between BeginUpdate and EndUpdate.
    /// </summary>
    public class BrushManager
    {
        private readonly IProcessingManager _processingManager;
        private readonly IImageStorage _imageStorage;
        private readonly BrushSettingsHelper _brushSettingsHelper = new BrushSettingsHelper();
        /// <summary>
        /// A single flag, not a counter, so with nested Begin/End pairs the hold ends at the first
        /// EndUpdate.
        /// </summary>
        private bool _isUpdating;
        /// <summary>
        /// Off by default; while it is off, Stroke queues no render, so during a stroke the view
        /// updates only at FinishBrush or CancelBrush.
        /// </summary>
        private bool _isReceiveMask;

        public BrushManager(IProcessingManager processingManager, IImageStorage imageStorage)
        {
            _processingManager = processingManager ?? throw new ArgumentNullException(nameof(processingManager));
            _imageStorage = imageStorage ?? throw new ArgumentNullException(nameof(imageStorage));
        }

        /// <summary>
        /// The layout whose mask the brush paints.
        /// </summary>
        public uint IDLayer { get; private set; }

        /// <summary>
        /// Whether the mask painted so far is rendered into the view while painting.
        /// </summary>
        public bool IsReceiveMask => _isReceiveMask;

        public void BeginUpdate() => _isUpdating = true;

        public void EndUpdate()
        {
            _isUpdating = false;
            // Renders even if nothing was queued during the hold, so the view catches up with
            // every operation queued meanwhile.
            Render();
        }

        public void CreateMiplBrushController(ILayout layout)
        {
            // Set before the operation is queued, so IDLayer names the requested layout even
            // before the controller operation has run.
            IDLayer = layout.ID;
            Enqueue(new CreateBrushControllerOperation(layout.ID), false);
        }

        public void SetBrushSetting(BrushSettingWrapper brushSetting) => Enqueue(new SetBrushSettingOperation(brushSetting), false);

        public void SetMaskSetting(MaskSettingWrapper maskSetting) => Enqueue(new SetMaskSettingOperation(maskSetting), true);

        public void ForceDensityFeatherApplying() => Enqueue(new ForceDensityFeatherApplyingOperation(), true);

        public void SetBrushMode(BrushModeEnum brushMode) => Enqueue(new SetBrushModeOperation(brushMode), false);

        public void StartBrush() => Enqueue(new StartBrushOperation(), false);

        public void Stroke(Point point) => Enqueue(new StrokeOperation(point), _isReceiveMask);

        public void FinishBrush() => Enqueue(new FinishBrushOperation(null), true);

        public void CancelBrush() => Enqueue(new CancelBrushOperation(), true);

        public void ApplyLinearGradient(LinearGradientSettingWrapper setting, bool isPreview) => Enqueue(new ApplyLinearGradientOperation(setting, isPreview), true);

        public void ApplyRadialGradient(RadialGradientSettingWrapper setting, bool isPreview) => Enqueue(new ApplyRadialGradientOperation(setting, isPreview), true);

        public void StartReceiveMask() => _isReceiveMask = true;

        public void StopReceiveMask() => _isReceiveMask = false;

        /// <summary>
        /// Drops the brush the processing holds.
        /// </summary>
        public void FreeResources() => Enqueue(new ResetBrushOperation(), false);

        /// <summary>
        /// GetImageOrientation is called here, so a null flipRotateInfo throws before anything is
        /// queued.
        /// </summary>
        public void SetBrushImageOrientation(FlipRotateInfo flipRotateInfo) => Enqueue(new SetBrushImageOrientationOperation(flipRotateInfo.GetImageOrientation()), false);

        private void Enqueue(ProcessingOperation operation, bool isRender)
        {
            // Queued just before its render on the same zoom processing, so the render is
            // requested after the operation.
            _processingManager.EnqueueOperationZoomAsync(operation);
            if (isRender)
            {
                Render();
            }
        }

        private void Render()
        {
            // Skipped renders are not remembered; only EndUpdate's final render brings the view up
            // to date.
            if (!_isUpdating)
            {
                // The setting is built from ImageState at the time of the call, not when the
                // render runs. The returned task is dropped. ProcessingManager returns null
                // without rendering while zoom rendering is switched off, and holds the render
                // while it is collecting renders.
                _processingManager.AddRenderOperationZoomAsync(_brushSettingsHelper.CreateRenderSettingForBrushZoom(_imageStorage.ImageState));
            }
        }
    }
}
