/*
 * Holds nine histogram bitmaps: one each for red, green, blue and gray, the matching curve
 * overlays, and a mixed view. Any of them may stay null until set.
 */
using System.Windows.Media.Imaging;

namespace Common.Core.DataModels
{
    public class HistogramImages
    {
        public BitmapSource HistogramRed { get; set; }
        public BitmapSource HistogramGreen { get; set; }
        public BitmapSource HistogramBlue { get; set; }
        public BitmapSource HistogramGray { get; set; }
        public BitmapSource HistogramCurvesRed { get; set; }
        public BitmapSource HistogramCurvesGreen { get; set; }
        public BitmapSource HistogramCurvesBlue { get; set; }
        public BitmapSource HistogramCurvesGray { get; set; }
        public BitmapSource HistogramMix { get; set; }
    }
}
