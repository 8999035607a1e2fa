using System;
using System.Windows;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Brush;
using Common.Core.Interfaces.Instruments;
using Common.Core.Models.Brush;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Enums.Cursors;
using Common.Infrastructure.ImageProcessing;
using Luminar.Core.Interfaces.Tutorial;
using MiplWrapper;
using Prism.Events;

namespace Common.Brush.Models
{
    /// <summary>
    /// The mask brush of the current image composer: whether it adds to the mask or subtracts from
    /// it, and showing the mask. The mode starts as Add.
    /// </summary>
    public class BrushModel : BaseBrushModel, IPaintBrushModel
    {
        private readonly IImageComposerStorage _imageComposerStorage;
        private readonly IRenderManager _renderManager;
        private readonly ICurrentInstrumentStorage _instrumentStorage;
        private readonly IBrushHistoryManager _brushHistoryManager;
        private readonly IBrushManager _brushManager;
        private readonly IUIController _uiController;

        public BrushModel(
            IRenderManager renderManager,
            IEventAggregator eventAggregator,
            IHintExecutor hintExecutor,
            ICurrentInstrumentStorage instrumentStorage,
            IImageComposerStorage imageComposerStorage,
            IUIController uiController,
            IBrushManager brushManager,
            IBrushHistoryManager brushHistoryManager)
            : base(renderManager)
        {
            _imageComposerStorage = imageComposerStorage;
            _renderManager = renderManager;
            _instrumentStorage = instrumentStorage;
            _brushHistoryManager = brushHistoryManager;
            _brushManager = brushManager;
            _uiController = uiController;
        }

        public event Action<BrushModeEnum, bool> BrushModeChanged;

        public BrushModeEnum SelectedBrushMode { get; private set; } = BrushModeEnum.Add;

        public void SetBrushMode(BrushModeEnum brushMode)
        {
            SelectedBrushMode = brushMode;
            _imageComposerStorage.CurrentImageComposer?.SetBrushMode(ToComposerMode(brushMode));
            BrushModeChanged?.Invoke(brushMode, true);
        }

        /// <summary>
        /// The composer's mode for each of the brush's, among those the engine wrapper converts (a
        /// normal brush, erasing, dodge and burn's subtracting, revealing): adding, drawing,
        /// lightening and bokeh's focus paint; subtracting and the panels' Remove (dodge and burn's
        /// Erase) erase; the panels' Erase (dodge and burn's Darken) and bokeh's Defocus subtract;
        /// Restore reveals.
        /// </summary>
        private static BrushModesEnum ToComposerMode(BrushModeEnum brushMode)
        {
            switch (brushMode)
            {
                case BrushModeEnum.Subtract:
                case BrushModeEnum.Remove:
                    return BrushModesEnum.Erase;
                case BrushModeEnum.Erase:
                case BrushModeEnum.Darken:
                case BrushModeEnum.Defocus:
                    return BrushModesEnum.EraseDodgeNBurn;
                case BrushModeEnum.Restore:
                    return BrushModesEnum.ExtendedBrush;
                default:
                    return BrushModesEnum.Brush;
            }
        }

        public void ChangeBrushMode()
        {
            SetBrushMode(SelectedBrushMode == BrushModeEnum.Add ? BrushModeEnum.Subtract : BrushModeEnum.Add);
        }

        /// <summary>
        /// Only while the composer draws into a mask.
        /// </summary>
        public bool CanChangeBrushModeAndSoftness()
        {
            return _imageComposerStorage.CurrentImageComposer?.IsDrawingActive == true;
        }

        public void StartReceiveMask()
        {
            _imageComposerStorage.CurrentImageComposer?.SetShowMask(true);
        }

        /// <summary>
        /// The centre of the cursor adds; its lower left corner subtracts.
        /// </summary>
        public HotspotType GetCurrentCursorHotspot()
        {
            return SelectedBrushMode == BrushModeEnum.Add ? HotspotType.MiddleCenter : HotspotType.BottomLeft;
        }
    
        /// <summary>
        /// A stroke of the brush: the current tool's edit is readied for its mask first, and the
        /// composer is told that edit's mask is painted.
        /// </summary>
        public void StartStroke()
        {
            _instrumentStorage?.CurrentInstrument?.PrepareModelForEditMask();
            _brushManager?.BeginBrush();
            _imageComposerStorage.CurrentImageComposer?.StartStroke();
        }

        /// <summary>
        /// Drawing ends unless another mask tool's view is entered.
        /// </summary>
        public override void OnNavigateFrom(NavigationToViewEnum destinationMode)
        {
            _brushManager?.FinishBrush(destinationMode);
            base.OnNavigateFrom(destinationMode);
        }

        /// <summary>
        /// Paints the preset at the image point; nothing while the view shows no image.
        /// </summary>
        public void Stroke(Point imagePoint, BrushPresetModel preset)
        {
            var setting = preset.ToMiplType(_renderManager);
            if (setting != null)
            {
                _imageComposerStorage.CurrentImageComposer?.Stroke(new Offset(imagePoint.X, imagePoint.Y),
                    new RoundBrushSettings(setting.Radius, setting.Opacity, setting.Softness));
            }
        }

        /// <summary>
        /// Each finished stroke is one step of the mask's history; the tools hear that the mask changed.
        /// </summary>
        public void FinishStroke()
        {
            _imageComposerStorage.CurrentImageComposer?.FinishStroke();
            _brushHistoryManager?.AddOperation(MaskingType.Paint);
            _uiController?.RaiseFilterMaskChanged();
        }
    }
}
