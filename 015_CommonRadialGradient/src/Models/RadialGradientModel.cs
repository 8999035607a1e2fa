using System;
using System.Windows;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Brush;
using Common.Core.Interfaces.Instruments;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Models.FlipRotate;

namespace Common.RadialGradient.Models
{
    /// <summary>
    /// The radial gradient mask tool over the open image's composer, one for the whole run (the
    /// injection model registers it as a single instance). The gradient is drawn into the current
    /// tool's mask in one stroke, from the first gradient applied until the tool is left, the layer
    /// changes or an undo or redo leaves another mask to draw into (it removed the tool's edit, say),
    /// so the next gradient prepares the tool's edit again; after any other undo or redo the next
    /// gradient or Invert changes the one shown. A gradient applied waits as one history step of that
    /// mask, added as the tool is left or the layer changes or first on an undo or redo, unless it
    /// was cancelled. Moves are previewed or applied. Also forwards the mask commands of the
    /// toolbar, the image size and the part image.
    /// </summary>
    public class RadialGradientModel : IRadialModel
    {
        private readonly IRenderManager _renderManager;
        private readonly IImageComposerStorage _composerStorage;
        private readonly ICurrentInstrumentStorage _instrumentStorage;
        private readonly IBrushManager _brushManager;
        private readonly IBrushHistoryManager _brushHistoryManager;
        private readonly IUIController _uiController;
        private GradientSetting _setting;
        private bool _isMaskInverted;
        private bool _isStrokeStarted;
        private string _strokeMaskId;
        private string _storedMaskId;

        public event Action CurrentLayoutChanged;
        public event Action<ImageVary> PartImageCurrentChanged;
        public event Action<Size> ImageSizeChanged;

        public RadialGradientModel(IRenderManager renderManager, IImageComposerStorage composerStorage,
            ICurrentInstrumentStorage instrumentStorage, IBrushManager brushManager, IBrushHistoryManager brushHistoryManager,
            IUIController uiController = null)
        {
            _renderManager = renderManager;
            _composerStorage = composerStorage;
            _instrumentStorage = instrumentStorage;
            _brushManager = brushManager;
            _brushHistoryManager = brushHistoryManager;
            _uiController = uiController;
        }

        /// <summary>
        /// The gradient's centre, in image pixels; its radii in image pixels along the image's height;
        /// its rotation in degrees.
        /// </summary>
        private sealed record GradientSetting(Offset Center, float Rotation, float InnerRadius, float OuterRadius, float AspectRatio);

        /// <summary>
        /// The composer shows the image unturned.
        /// </summary>
        public FlipRotateInfo FlipRotateInfo => new FlipRotateInfo();

        /// <summary>
        /// This version's views read the open image from the composer storage; the document is not used.
        /// </summary>
        public void NavigateTo(IImageDocument document)
        {
            _renderManager.ImageCurrentPartZoomChanged += OnImageCurrentPartZoomChanged;
            _renderManager.ImagesGridSizeChanged += OnImagesGridSizeChanged;
            _composerStorage.CurrentLayerChanged += OnCurrentLayerChanged;
            // In this mode the mask commands' invert inverts the gradient.
            CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().ModesCommands.InvertRadialMask.ActionExecute =
                () => SetMaskInvert(!_isMaskInverted);

            if (_renderManager.ImageState != null)
            {
                OnImagesGridSizeChanged(_renderManager.ImageState.ImageStateInfo.ImagesGridSize);
            }
        }

        /// <summary>
        /// Records a gradient still pending and ends drawing (the view left names no destination).
        /// </summary>
        public void NavigateFrom()
        {
            _renderManager.ImageCurrentPartZoomChanged -= OnImageCurrentPartZoomChanged;
            _renderManager.ImagesGridSizeChanged -= OnImagesGridSizeChanged;
            _composerStorage.CurrentLayerChanged -= OnCurrentLayerChanged;
            SaveGradient();
            _brushManager?.FinishBrush(NavigationToViewEnum.None);
        }

        /// <summary>
        /// False when the control is set up again: the mask no longer holds the last gradient (the
        /// layer changed or the mask was cleared), so there is nothing left to record; a gradient
        /// waits for its step from its apply on.
        /// </summary>
        public void SetGradientChanged(bool isChanged)
        {
            if (!isChanged)
            {
                _setting = null;
                _brushHistoryManager?.HasPendingOperation = false;
            }
        }

        /// <summary>
        /// The centre and the radii are fractions of the image size (the radii of its height); the
        /// ratio is the inner ellipse's width over its height. A null preview flag applies the gradient.
        /// </summary>
        public void UpdateGradient(Point centerPoint, double angleRadians, float innerRadius, float outerRadius, float axesAspectRatio, bool? isPreview)
        {
            var composer = _composerStorage.CurrentImageComposer;
            if (composer == null)
            {
                return;
            }

            EndStrokeIfMaskLost();
            if (!_isStrokeStarted)
            {
                _instrumentStorage?.CurrentInstrument?.PrepareModelForEditMask();
                _brushManager?.BeginBrush();
                _storedMaskId = composer.StoreMask();
                composer.StartStroke();
                _isStrokeStarted = true;
                _strokeMaskId = MaskId;
            }

            var size = composer.GetImageSize();
            _setting = new GradientSetting(new Offset(centerPoint.X * size.Width, centerPoint.Y * size.Height),
                (float)(angleRadians * 180 / Math.PI), innerRadius * size.Height, outerRadius * size.Height, axesAspectRatio);
            Append(composer, isPreview == true);
        }

        /// <summary>
        /// Kept for the next gradient; a gradient already drawn is applied again inverted.
        /// </summary>
        public void SetMaskInvert(bool isInverted)
        {
            _isMaskInverted = isInverted;
            var composer = _composerStorage.CurrentImageComposer;
            EndStrokeIfMaskLost();
            if (composer == null || _setting == null)
            {
                return;
            }
            Append(composer, false);
        }

        /// <summary>
        /// Takes the mask back to where the gradient started, with no history step.
        /// </summary>
        public void CancelGradient()
        {
            var composer = _composerStorage.CurrentImageComposer;
            if (_isStrokeStarted)
            {
                composer?.FinishStroke();
                composer?.RestoreMask(_storedMaskId);
                _isStrokeStarted = false;
            }
            SetGradientChanged(false);
        }

        public void StartReceiveMask() => _composerStorage.CurrentImageComposer?.SetShowMask(true);

        public void StopReceiveMask() => _composerStorage.CurrentImageComposer?.SetShowMask(false);

        /// <summary>
        /// The mask commands go to the mask drawn into; the toolbar's layout id is not needed.
        /// </summary>
        public void ClearMask(uint idLayout) => _composerStorage.CurrentImageComposer?.ClearMask();

        public void InvertMask(uint idLayout) => _composerStorage.CurrentImageComposer?.InvertMask();

        public void FillMask(uint idLayout) => _composerStorage.CurrentImageComposer?.FillMask();

        public void CopyMask(uint idLayout) => _composerStorage.CurrentImageComposer?.CopyMask();

        public void PasteMask(uint idLayout) => _composerStorage.CurrentImageComposer?.PasteMask();

        /// <summary>
        /// A gradient kept (not a preview) waits for its step; the tools hear that it changed the mask.
        /// A kept stroke's new step undoes to the mask drawn into as it stands (an undo may have left
        /// another layer's mask kept), as BeginBrush keeps it for a new stroke.
        /// </summary>
        private void Append(IImageComposer composer, bool isPreview)
        {
            if (!isPreview && _brushHistoryManager?.HasPendingOperation == false)
            {
                _brushHistoryManager.KeepCurrentMask();
            }
            composer.AppendRadialGradient(_setting.Center, _setting.Rotation, _setting.InnerRadius, _setting.OuterRadius,
                _setting.AspectRatio, _isMaskInverted, isPreview);
            if (!isPreview)
            {
                _brushHistoryManager?.HasPendingOperation = true;
                _uiController?.RaiseFilterMaskChanged();
            }
        }

        /// <summary>
        /// The mask to draw into, as BaseBrushManager.BeginBrush names it: the layer's own in the
        /// Layers tool, else the current edit's.
        /// </summary>
        private string MaskId => _instrumentStorage?.CurrentInstrument?.FilterType == FilterType.Layers
            ? _composerStorage.CurrentImageComposer?.CurrentLayer?.Id
            : _composerStorage.CurrentImageComposer?.CurrentLayer?.GetCurrentEdit()?.Id;

        /// <summary>
        /// An undo or redo that took away the mask drawn into (the tool's edit) ends the stroke.
        /// </summary>
        private void EndStrokeIfMaskLost()
        {
            if (_isStrokeStarted && MaskId != _strokeMaskId)
            {
                SaveGradient();
            }
        }

        /// <summary>
        /// The stroke is finished; only a gradient kept since the last step is recorded.
        /// </summary>
        private void SaveGradient()
        {
            if (_isStrokeStarted)
            {
                _composerStorage.CurrentImageComposer?.FinishStroke();
                _isStrokeStarted = false;
            }

            _brushHistoryManager?.AddPendingOperation();
            SetGradientChanged(false);
        }

        /// <summary>
        /// The gradient drawn is recorded (in the Layers tool as a step of the previous layer's mask)
        /// before the brush moves to the new layer.
        /// </summary>
        private void OnCurrentLayerChanged(CurrentLayerChangedEventArgs args)
        {
            SaveGradient();
            CurrentLayoutChanged?.Invoke();
        }

        private void OnImageCurrentPartZoomChanged(ImageVary image)
        {
            PartImageCurrentChanged?.Invoke(image);
        }

        private void OnImagesGridSizeChanged(Size size)
        {
            ImageSizeChanged?.Invoke(size);
        }
    }
}
