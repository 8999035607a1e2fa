using System;
using Common.Core.Interfaces;
using MiplWrapper;

namespace Common.Brush.Models
{
    /// <summary>
    /// A tool's brush preset: its size (the diameter in screen pixels), opacity and softness (in
    /// percent).
    /// </summary>
    public class BrushPresetModel
    {
        public int Size { get; set; }

        public int Opacity { get; set; }

        public int Softness { get; set; }

        /// <summary>
        /// The engine's brush at the view's scale: the radius as a fraction of the image's longer
        /// side, opacity and softness from 0 to 1. Null while the view shows no image, so callers
        /// keep their default brush.
        /// </summary>
        public BrushSettingWrapper ToMiplType(IRenderManager renderManager)
        {
            var info = renderManager?.ImageState?.ImageStateInfo;
            var longSide = info == null ? 0 : Math.Max(info.ImagePixelSize.Width, info.ImagePixelSize.Height);
            if (longSide <= 0 || info.Scale <= 0)
            {
                return null;
            }

            return new BrushSettingWrapper
            {
                Opacity = (float)(Opacity / 100.0),
                Radius = (float)(Size / 2.0 / info.Scale / longSide),
                Softness = (float)(Softness / 100.0)
            };
        }
    }
}
