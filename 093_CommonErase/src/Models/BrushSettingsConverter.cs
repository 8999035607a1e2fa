using System;
using Common.Core.Interfaces;
using MiplWrapper;

namespace Common.Erase.Models
{
    /// <summary>
    /// Turns a brush size on screen into the engine's brush settings for the image shown.
    /// </summary>
    public class BrushSettingsConverter
    {
        /// <summary>
        /// A brush of the size (its diameter in screen pixels) at the view's scale: its radius as a
        /// fraction of the image's longer side, fully opaque and hard. Null while the view shows no
        /// image, so callers keep their default brush.
        /// </summary>
        public BrushSettingWrapper ToMiplType(int brushSize, IRenderManager renderManager)
        {
            var info = renderManager?.ImageState?.ImageStateInfo;
            var longSide = info == null ? 0 : Math.Max(info.ImagePixelSize.Width, info.ImagePixelSize.Height);
            if (longSide <= 0 || info.Scale <= 0)
            {
                return null;
            }

            return new BrushSettingWrapper
            {
                Opacity = 1f,
                Radius = (float)(brushSize / 2.0 / info.Scale / longSide),
                Softness = 0f
            };
        }
    }
}
