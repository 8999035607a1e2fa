using System;
using Common.Core.DataModels;
using Common.Core.Images.Bitmap;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces.Managers;

namespace Common.Core.Managers
{
    /// <summary>
    /// Hands on the histograms that come with the renders: each new set becomes the current
    /// generator, which shows the histogram of the kind asked for.
    /// </summary>
    public class HistogramManager : IHistogramManager
    {
        public HistogramManager(IRenderManager renderManager)
        {
            renderManager.HistogramImagesChanged += OnHistogramImagesChanged;
            var images = renderManager.GetHistogramImages();
            if (images != null)
            {
                HistogramGenerator = new Generator(images);
            }
        }

        public IHistogramGenerator HistogramGenerator { get; private set; }

        public event Action<IHistogramGenerator> HistogramGeneratorChanged;

        private void OnHistogramImagesChanged(HistogramImages images)
        {
            HistogramGenerator = images == null ? null : new Generator(images);
            HistogramGeneratorChanged?.Invoke(HistogramGenerator);
        }

        private sealed class Generator : IHistogramGenerator
        {
            private readonly HistogramImages _images;

            public Generator(HistogramImages images)
            {
                _images = images;
            }

            /// <summary>
            /// Luma is the gray channel's histogram.
            /// </summary>
            public IImageControl CreateHistogram(HistogramEnum type)
            {
                var image = type switch
                {
                    HistogramEnum.HistogramTypeRed => _images.HistogramRed,
                    HistogramEnum.HistogramTypeGreen => _images.HistogramGreen,
                    HistogramEnum.HistogramTypeBlue => _images.HistogramBlue,
                    HistogramEnum.HistogramTypeMix => _images.HistogramMix,
                    _ => _images.HistogramGray
                };
                return image == null ? null : new BitmapImageControl(image);
            }
        }
    }
}
