using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common.Native.Models;

namespace Common.Core.Models.Image
{
    /// <summary>
    /// Shows an image in the monitor's colours: an image with its own colour profile is converted to the monitor's, when the monitor's is known.
    /// </summary>
    public class ColorContextConverter
    {
        public BitmapFrame Convert(BitmapFrame frame)
        {
            var source = frame?.ColorContexts?.FirstOrDefault();
            if (frame == null || source == null || MonitorInfo.ColorContext == null)
            {
                return frame;
            }

            var converted = new ColorConvertedBitmap(frame, source, MonitorInfo.ColorContext, PixelFormats.Bgra32);
            return BitmapFrame.Create(converted);
        }
    }
}
