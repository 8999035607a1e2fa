// Stand-in for the engine wrapper's composer (part of the image engine's wrapper, not rebuilt): the
// histogram of what it renders, the top image layer cut to the crop, counted per channel from its
// pixels; the part of the image that the crop cuts; and the colour of a layer's pixel that is picked.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Common.ImageProcessing.Primitives;
using ImageProcessing;

namespace MiplWrapper
{
    public sealed partial class MiplComposer
    {
        private (string Path, Rectangle Region) _histogramSource;

        /// <summary>
        /// The pixels for each value of each channel, as the engine raises them with a render.
        /// </summary>
        private sealed record Histogram(int[] Red, int[] Green, int[] Blue, int[] Luminance) : IImageHistogram;

        /// <summary>
        /// The part of an image of the given size that the crop keeps. The crop's size is that of
        /// the image as turned by its angle, so an odd quarter turn swaps its sides back.
        /// </summary>
        private Rectangle GetCropRegion(int width, int height)
        {
            var region = new Rectangle(0, 0, width, height);
            if (_crop != null && _crop.CropSize.Width > 0 && _crop.CropSize.Height > 0)
            {
                var size = Math.Abs(Math.Round(_crop.CropAngle / 90)) % 2 == 1
                    ? new Size(_crop.CropSize.Height, _crop.CropSize.Width)
                    : new Size(_crop.CropSize.Width, _crop.CropSize.Height);
                var center = new Point(_crop.CropLocation.X + _crop.CropSize.Width / 2, _crop.CropLocation.Y + _crop.CropSize.Height / 2);
                region.Intersect(new Rectangle(center.X - size.Width / 2, center.Y - size.Height / 2, size.Width, size.Height));
            }

            return region;
        }

        /// <summary>
        /// Raises the histogram of the top image layer as the crop cuts it, when that image or its
        /// cut has changed since the last one; nothing while no layer's image can be read.
        /// </summary>
        private void RaiseHistogram()
        {
            MiplLayer top = _layers.LastOrDefault(layer => layer.IsEnabled && File.Exists(layer.ImagePath));
            if (top == null)
            {
                return;
            }

            var source = (top.ImagePath, GetCropRegion(top.Size.Width, top.Size.Height));
            if (source == _histogramSource)
            {
                return;
            }

            MiplImageData image = ReadImageData(top.ImagePath);
            if (image == null)
            {
                return;
            }

            _histogramSource = source;
            Rectangle region = GetCropRegion(image.Width, image.Height);
            var histogram = new Histogram(new int[256], new int[256], new int[256], new int[256]);
            for (int y = region.Top; y < region.Bottom; y++)
            {
                for (int x = region.Left; x < region.Right; x++)
                {
                    int i = (y * image.Width + x) * 4;
                    byte blue = image.Pixels[i], green = image.Pixels[i + 1], red = image.Pixels[i + 2];
                    histogram.Red[red]++;
                    histogram.Green[green]++;
                    histogram.Blue[blue]++;
                    histogram.Luminance[(red * 299 + green * 587 + blue * 114) / 1000]++;
                }
            }

            RaiseHistogramChanged(histogram);
        }

        /// <summary>
        /// The colour of the layer's image at the point, from its pixels; not valid off the image or
        /// while the layer's image can't be read.
        /// </summary>
        public override SelectedPixel GetColorForPickedPoint(string layerId, IntPoint point)
        {
            MiplLayer layer = _layers.FirstOrDefault(l => l.Id == layerId);
            MiplImageData image = layer == null ? null : ReadImageData(layer.ImagePath);
            if (image == null || point.X < 0 || point.Y < 0 || point.X >= image.Width || point.Y >= image.Height)
            {
                return default;
            }

            int i = (point.Y * image.Width + point.X) * 4;
            return new SelectedPixel { Color = new PixelRGBFloat(image.Pixels[i + 2] / 255f, image.Pixels[i + 1] / 255f, image.Pixels[i] / 255f), IsValid = true };
        }

        /// <summary>
        /// The image's 8-bit BGRA pixels; null when it can't be read.
        /// </summary>
        private static MiplImageData ReadImageData(string path)
        {
            using var reader = new MiplImageReader(new ResultFactory(), null);
            var result = reader.OpenImage(path, -1).GetData();
            if (result.LoadResult != MiplReaderErrorCode.IR_OK)
            {
                return null;
            }

            using (result.Image) return result.Image.GetImageData();
        }
    }
}
