using System;

namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// Bit flags; values may be OR-ed together, and NoSpecialFlag (0) means none are set.
    /// </summary>
    [Flags]
    public enum ProcessingRenderEnum
    {
        NoSpecialFlag = 0,

        /// <summary>
        /// Each flag is a distinct power of two; a new flag must use 128 or higher.
        /// </summary>
        NoRender = 1, // Without renderring
        RenderOriginal = 2, // Render the original pic (to the beginning of the pipeline)
        RenderCurrentPart = 4, // Going from the base pic to the current step
        RenderHistogram = 8, // To Render he histogram technique
        CopyResultToZoom = 16, // Copy Main Pic and divide it into tiles
        RenderMask = 32, // Render the mask picture
        FitToScreenResult = 64, // Resize the result of the processing to the screen picture control
        Original = 128, // The whole image at its original size
        Zoom = 256, // The visible part of the zoomed image
        VisibleFitToScreen = 512, // The visible part of the image fitted to the screen
        PartForBrush = 1024, // The part under the brush
        PartWithRotateAndFlip = 2048, // A part taken after rotation and flips
    }
}
