using System.Windows;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Brush;
using Common.Core.Interfaces.Instruments;
using Common.Core.Models.Brush;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Mediators;

namespace Common.LinearGradient.Models
{
    /// <summary>
    /// The linear gradient mask tool, one for the whole run (the injection model registers it as a
    /// single instance). The gradient is drawn into the current tool's mask in one stroke, from
    /// the first gradient applied until the tool is left or an undo or redo leaves another mask to
    /// draw into (it removed the tool's edit, say), so the next gradient prepares the tool's edit
    /// again; after any other undo or redo the next gradient moves the one shown. A gradient kept
    /// waits as one history step of that mask, added as the tool is left or first on an undo or redo.
    /// </summary>
    public class LinearGradientModel : BaseBrushModel
    {
        private readonly IImageComposerStorage _composerStorage;
        private readonly ICurrentInstrumentStorage _instrumentStorage;
        private readonly IBrushHistoryManager _brushHistoryManager;
        private readonly IBrushManager _brushManager;
        private readonly IUIController _uiController;
        private bool _isStrokeStarted;
        private string _strokeMaskId;

        public LinearGradientModel(IRenderManager renderManager, IImageComposerStorage composerStorage,
            ICurrentInstrumentStorage instrumentStorage, IBrushHistoryManager brushHistoryManager, IBrushManager brushManager,
            IUIController uiController = null)
            : base(renderManager)
        {
            _composerStorage = composerStorage;
            _instrumentStorage = instrumentStorage;
            _brushHistoryManager = brushHistoryManager;
            _brushManager = brushManager;
            _uiController = uiController;
        }

        /// <summary>
        /// The centre is a fraction of the image and the blend a fraction of its height, as the
        /// gradient handle gives them; the composer gets them in image pixels, the rotation in
        /// degrees. A preview is shown but not kept; the tools hear that a kept one changed the mask.
        /// </summary>
        public void ApplyGradient(Point center, double rotation, double blend, bool isPreview)
        {
            var composer = _composerStorage.CurrentImageComposer;
            if (composer == null)
            {
                return;
            }

            // An undo or redo that took away the mask drawn into (the tool's edit) ends the stroke.
            if (_isStrokeStarted && MaskId != _strokeMaskId)
            {
                SaveGradient();
            }

            if (!_isStrokeStarted)
            {
                _instrumentStorage?.CurrentInstrument?.PrepareModelForEditMask();
                _brushManager?.BeginBrush();
                composer.StartStroke();
                _isStrokeStarted = true;
                _strokeMaskId = MaskId;
            }

            // A kept stroke's new step undoes to the mask drawn into as it stands (an undo may have
            // left another layer's mask kept), as BeginBrush keeps it for a new stroke.
            if (!isPreview && !_brushHistoryManager.HasPendingOperation)
            {
                _brushHistoryManager.KeepCurrentMask();
            }

            var size = composer.GetImageSize();
            composer.AppendGradient((float)(blend * size.Height), new Offset(center.X * size.Width, center.Y * size.Height),
                (float)rotation, isPreview, false);
            if (!isPreview)
            {
                _brushHistoryManager.HasPendingOperation = true;
                _uiController?.RaiseFilterMaskChanged();
            }
        }

        /// <summary>
        /// In this mode the mask commands' invert inverts the gradient's mask.
        /// </summary>
        public override void OnNavigateTo()
        {
            CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().ModesCommands.InvertLinearMask.ActionExecute =
                () => _composerStorage.CurrentImageComposer?.InvertMask();
            base.OnNavigateTo();
        }

        public override void OnNavigateFrom(NavigationToViewEnum destinationMode)
        {
            SaveGradient();
            _brushManager?.FinishBrush(destinationMode);
            base.OnNavigateFrom(destinationMode);
        }

        /// <summary>
        /// The mask to draw into, as BaseBrushManager.BeginBrush names it: the layer's own in the
        /// Layers tool, else the current edit's.
        /// </summary>
        private string MaskId => _instrumentStorage?.CurrentInstrument?.FilterType == FilterType.Layers
            ? _composerStorage.CurrentImageComposer?.CurrentLayer?.Id
            : _composerStorage.CurrentImageComposer?.CurrentLayer?.GetCurrentEdit()?.Id;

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

            _brushHistoryManager.AddPendingOperation();
        }
    }
}
