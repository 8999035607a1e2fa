using System.Collections.Generic;
using Common.Core.Interfaces.Brush;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;

namespace Common.Core.Managers
{
    /// <summary>
    /// Starts and ends drawing into the mask of the current image's current edit: the composer is
    /// told which edit's mask the mask tools paint.
    /// </summary>
    public class BaseBrushManager : IBrushManager
    {
        /// <summary>
        /// The mask tools' views, between which drawing goes on into the same mask.
        /// </summary>
        private static readonly HashSet<NavigationToViewEnum> MaskViews = new HashSet<NavigationToViewEnum>
        {
            NavigationToViewEnum.Brush, NavigationToViewEnum.GradientMask, NavigationToViewEnum.RadialMask,
            NavigationToViewEnum.LuminosityMask, NavigationToViewEnum.ColorSelection, NavigationToViewEnum.SmartObjectMaskingSettingsView,
            NavigationToViewEnum.MaskActions, NavigationToViewEnum.MaskingSettings, NavigationToViewEnum.Masking, NavigationToViewEnum.MaskingViewSettings
        };

        private readonly IImageComposerStorage _imageComposerStorage;
        private string _editId;

        public BaseBrushManager(IImageComposerStorage imageComposerStorage)
        {
            _imageComposerStorage = imageComposerStorage;
        }

        /// <summary>
        /// Nothing while the current layer has no current edit, or while its mask is drawn into already.
        /// </summary>
        public void BeginBrush()
        {
            var composer = _imageComposerStorage.CurrentImageComposer;
            var layer = composer?.CurrentLayer;
            var editId = layer?.GetCurrentEdit()?.Id;
            if (string.IsNullOrEmpty(editId) || (composer.IsDrawingActive && editId == _editId))
            {
                return;
            }

            _editId = editId;
            composer.BeginDrawingForEdit(editId, layer.Id);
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
