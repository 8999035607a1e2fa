// Stand-in for the engine's AI upscale (part of the image engine, not rebuilt): it loads no ML
// framework, so it enlarges the image by the factor, each pixel repeated, and enhances no faces.
using System;
using System.Drawing;

namespace MiplWrapper
{
    /// <summary>
    /// Enlarges an image through the engine.
    /// </summary>
    public sealed class MiplUpscale : IDisposable
    {
        private readonly MiplImageReader _reader = new MiplImageReader(new ResultFactory(), null);

        /// <summary>
        /// The image at the path enlarged by the settings' factor (at least 1).
        /// </summary>
        public MiplImageData MakeUpscale(string path, UpscaleSettingsWrapper settings)
        {
            var result = _reader.OpenImage(path, -1).GetData();
            if (result.LoadResult != MiplReaderErrorCode.IR_OK)
            {
                throw new InvalidOperationException("The image could not be read: " + path);
            }

            using (var image = result.Image)
            {
                var data = image.GetImageData();
                var factor = Math.Max(1, settings.Factor);
                return MiplImageProcessor.Scale(data, new Rectangle(0, 0, data.Width, data.Height),
                    new Size(data.Width * factor, data.Height * factor));
            }
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
