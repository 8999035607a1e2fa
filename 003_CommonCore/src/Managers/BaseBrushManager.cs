using System.Collections.Generic;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Brush;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;

namespace Common.Core.Managers
{
    /// <summary>
    /// Starts and ends drawing into the mask of the current image's current edit, or in the Layers
    /// tool (which has no edit) the current layer's own mask: the composer is told which mask the
    /// mask tools paint. The brush history keeps the mask each time drawing into it begins (a
    /// stroke, a gradient, a mask tool's visit), so that step's undo returns to it.
    /// </summary>
    public class BaseBrushManager : IBrushManager
    {
        /// <summary>
        /// The mask tools' views, between which drawing goes on into the same mask. Masking is not
        /// one, so a mask mode that ExitBrushModeAsync leaves for it (a luminosity, colour range or
        /// smart selection tab's, a brush opened there) ends drawing as its view is left.
        /// </summary>
        private static readonly HashSet<NavigationToViewEnum> MaskViews = new HashSet<NavigationToViewEnum>
        {
            NavigationToViewEnum.Brush, NavigationToViewEnum.GradientMask, NavigationToViewEnum.RadialMask,
            NavigationToViewEnum.LuminosityMask, NavigationToViewEnum.ColorSelection, NavigationToViewEnum.SmartObjectMaskingSettingsView,
            NavigationToViewEnum.MaskActions, NavigationToViewEnum.MaskingSettings, NavigationToViewEnum.MaskingViewSettings
        };

        private readonly IImageComposerStorage _imageComposerStorage;
        private readonly ICurrentInstrumentStorage _instrumentStorage;
        private readonly IBrushHistoryManager _brushHistoryManager;
        private string _maskId;

        public BaseBrushManager(IImageComposerStorage imageComposerStorage, ICurrentInstrumentStorage instrumentStorage = null,
            IBrushHistoryManager brushHistoryManager = null)
        {
            _imageComposerStorage = imageComposerStorage;
            _instrumentStorage = instrumentStorage;
            _brushHistoryManager = brushHistoryManager;
        }

        /// <summary>
        /// Nothing while there is no such mask (no current layer, or no current edit); drawing is
        /// begun unless it goes on into that mask already.
        /// </summary>
        public void BeginBrush()
        {
            var composer = _imageComposerStorage.CurrentImageComposer;
            var layer = composer?.CurrentLayer;
            var isLayerMask = _instrumentStorage?.CurrentInstrument?.FilterType == FilterType.Layers;
            var maskId = isLayerMask ? layer?.Id : layer?.GetCurrentEdit()?.Id;
            if (string.IsNullOrEmpty(maskId))
            {
                return;
            }

            if (!composer.IsDrawingActive || maskId != _maskId)
            {
                _maskId = maskId;
                if (isLayerMask)
                {
                    composer.BeginDrawingForLayer(maskId);
                }
                else
                {
                    composer.BeginDrawingForEdit(maskId, layer.Id);
                }
            }
            _brushHistoryManager?.KeepCurrentMask();
        }

        public void FinishBrush(NavigationToViewEnum destinationMode)
        {
            var composer = _imageComposerStorage.CurrentImageComposer;
            if (composer != null && composer.IsDrawingActive && !MaskViews.Contains(destinationMode))
            {
                composer.FinishDrawing();
            }
        }
    }
}
