using System.Windows;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Core.Models.Brush;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;

namespace Common.LinearGradient.Models
{
    /// <summary>
    /// The linear gradient mask tool, one for the whole run (the injection model registers it as a
    /// single instance). The gradient is drawn into the current tool's mask in one stroke, from
    /// the first gradient applied until the tool is left, which makes one history step.
    /// </summary>
    public class LinearGradientModel : BaseBrushModel
    {
        private readonly IRenderManager _renderManager;
        private readonly IImageComposerStorage _composerStorage;
        private readonly ICurrentInstrumentStorage _instrumentStorage;
        private readonly IBrushHistoryManager _brushHistoryManager;
        private bool _isStrokeStarted;
        private bool _isGradientChanged;

        public LinearGradientModel(IRenderManager renderManager, IImageComposerStorage composerStorage,
            ICurrentInstrumentStorage instrumentStorage, IBrushHistoryManager brushHistoryManager)
            : base(renderManager)
        {
            _renderManager = renderManager;
            _composerStorage = composerStorage;
            _instrumentStorage = instrumentStorage;
            _brushHistoryManager = brushHistoryManager;
        }

        /// <summary>
        /// The centre is a fraction of the image and the blend a fraction of its height, as the
        /// gradient handle gives them; the composer gets them in image pixels, the rotation in
        /// degrees. A preview is shown but not kept.
        /// </summary>
        public void ApplyGradient(Point center, double rotation, double blend, bool isPreview)
        {
            var composer = _composerStorage.CurrentImageComposer;
            var info = _renderManager.ImageState?.ImageStateInfo;
            if (composer == null || info == null)
            {
                return;
            }

            if (!_isStrokeStarted)
            {
                _instrumentStorage?.CurrentInstrument?.PrepareModelForEditMask();
                composer.StartStroke();
                _isStrokeStarted = true;
            }

            var size = info.ImagePixelSize;
            composer.AppendGradient((float)(blend * size.Height), new Offset(center.X * size.Width, center.Y * size.Height),
                (float)rotation, isPreview, false);
            _isGradientChanged |= !isPreview;
        }

        public override void OnNavigateFrom(NavigationToViewEnum destinationMode)
        {
            if (_isStrokeStarted)
            {
                _composerStorage.CurrentImageComposer?.FinishStroke();
            }

            if (_isGradientChanged)
            {
                _brushHistoryManager.AddOperation(MaskingType.LinearGradient);
            }

            _isStrokeStarted = false;
            _isGradientChanged = false;
            base.OnNavigateFrom(destinationMode);
        }
    }
}
