using System;
using System.Drawing;
using Common.Infrastructure.DataModels.Export.Enums;

namespace Common.BatchProcessing.DataModels
{
    /// <summary>
    /// How each image is resized. For a long or short edge, Width holds the edge length.
    /// </summary>
    public class ResizeSettings
    {
        public ResizeTypes ResizeType { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// When set, an image smaller than the asked size keeps its own size.
        /// </summary>
        public bool IsSuppressEnlarge { get; set; }

        /// <summary>
        /// The size an image of the given size is resized to, keeping its proportions; within
        /// Width by Height for dimensions.
        /// </summary>
        public Size GetSize(Size original)
        {
            double scale;
            switch (ResizeType)
            {
                case ResizeTypes.LongEdge:
                    scale = (double)Width / Math.Max(original.Width, original.Height);
                    break;
                case ResizeTypes.ShortEdge:
                    scale = (double)Width / Math.Min(original.Width, original.Height);
                    break;
                case ResizeTypes.Dimensions:
                    scale = Math.Min((double)Width / original.Width, (double)Height / original.Height);
                    break;
                default:
                    return original;
            }

            if (IsSuppressEnlarge && scale > 1)
            {
                return original;
            }

            return new Size((int)Math.Round(original.Width * scale), (int)Math.Round(original.Height * scale));
        }
    }
}
