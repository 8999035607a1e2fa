using System;
using System.Collections.Generic;
using System.Linq;

namespace MiplWrapper
{
    /// <summary>
    /// A mask the engine made, one value a pixel from 0 (hides) to 255 (shows).
    /// </summary>
    public class MiplMaskImage : IMiplMaskImage
    {
        private readonly byte[] _values;

        public MiplMaskImage(byte[] values)
        {
            _values = values ?? throw new ArgumentNullException(nameof(values));
        }

        /// <summary>
        /// A mask of each pixel's brightness.
        /// </summary>
        public static MiplMaskImage FromLuminosity(MiplImageData image)
        {
            var values = new byte[image.Width * image.Height];
            for (var i = 0; i < values.Length; i++)
            {
                var pixel = i * 4;
                values[i] = (byte)Math.Round(0.0722 * image.Pixels[pixel] + 0.7152 * image.Pixels[pixel + 1] + 0.2126 * image.Pixels[pixel + 2]);
            }

            return new MiplMaskImage(values);
        }

        public List<byte> CompressMaskData() => _values.ToList();
    }
}
