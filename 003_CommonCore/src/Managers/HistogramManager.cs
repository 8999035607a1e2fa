using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common.Core.Images.Bitmap;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces.Managers;

namespace Common.Core.Managers
{
    /// <summary>
    /// Hands on the histograms of the edited image's renders, which the composer gives: each new
    /// one becomes the current generator, which draws the histogram of the kind asked for. Closing
    /// the image leaves none.
    /// </summary>
    public class HistogramManager : IHistogramManager
    {
        public HistogramManager(IImageComposerStorage composerStorage)
        {
            composerStorage.HistogramChanged += histogram => SetHistogram(histogram == null ? null : new Generator(histogram));
            composerStorage.ComposerCleaning += composer => SetHistogram(null);
        }

        public IHistogramGenerator HistogramGenerator { get; private set; }

        public event Action<IHistogramGenerator> HistogramGeneratorChanged;

        private void SetHistogram(IHistogramGenerator generator)
        {
            HistogramGenerator = generator;
            HistogramGeneratorChanged?.Invoke(generator);
        }

        private sealed class Generator : IHistogramGenerator
        {
            private const int Width = 256;
            private const int Height = 74;
            private readonly IImageHistogram _histogram;

            public Generator(IImageHistogram histogram)
            {
                _histogram = histogram;
            }

            /// <summary>
            /// Each value's column is as high as its count against the highest count shown; the
            /// mixed histogram lays the three colour channels over each other, luma and gray are the
            /// luminance.
            /// </summary>
            public IImageControl CreateHistogram(HistogramEnum type)
            {
                var channels = type switch
                {
                    HistogramEnum.HistogramTypeRed => new[] { (_histogram.Red, Colors.Red) },
                    HistogramEnum.HistogramTypeGreen => new[] { (_histogram.Green, Colors.Lime) },
                    HistogramEnum.HistogramTypeBlue => new[] { (_histogram.Blue, Colors.Blue) },
                    HistogramEnum.HistogramTypeMix => new[] { (_histogram.Red, Colors.Red), (_histogram.Green, Colors.Lime), (_histogram.Blue, Colors.Blue) },
                    _ => new[] { (_histogram.Luminance, Colors.Silver) }
                };

                int highest = Math.Max(1, channels.Max(channel => channel.Item1.Max()));
                var pixels = new byte[Width * Height * 4];
                foreach (var (counts, color) in channels)
                {
                    for (int x = 0; x < Width; x++)
                    {
                        for (int y = Height - (int)((long)counts[x] * Height / highest); y < Height; y++)
                        {
                            int i = (y * Width + x) * 4;
                            pixels[i] = Math.Max(pixels[i], color.B);
                            pixels[i + 1] = Math.Max(pixels[i + 1], color.G);
                            pixels[i + 2] = Math.Max(pixels[i + 2], color.R);
                            pixels[i + 3] = 255;
                        }
                    }
                }

                BitmapSource bitmap = BitmapSource.Create(Width, Height, 96, 96, PixelFormats.Bgra32, null, pixels, Width * 4);
                bitmap.Freeze();
                return new BitmapImageControl(bitmap);
            }
        }
    }
}
