using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common.ImageProcessing.Primitives;

namespace MiplWrapper
{
    /// <summary>
    /// What the editor core reads from an image: its size, bitmaps, pixels and packed data.
    /// </summary>
    public partial class MiplImage
    {
        /// <summary>
        /// Rebuilds an image from the data GetCompressedData packed.
        /// </summary>
        public unsafe MiplImage(List<byte> compressedData)
        {
            var data = compressedData?.ToArray() ?? throw new ArgumentNullException(nameof(compressedData));
            var width = BitConverter.ToInt32(data, 0);
            var height = BitConverter.ToInt32(data, 4);
            var pixels = new byte[width * height * 4];
            using (var stream = new DeflateStream(new MemoryStream(data, 8, data.Length - 8), CompressionMode.Decompress))
            {
                stream.ReadExactly(pixels);
            }

            _image = new NativeMiplImage(Module1.CreateImage(width, height, pixels));
        }

        /// <summary>
        /// Gives the engine an image made of the pixels.
        /// </summary>
        public unsafe MiplImage(MiplImageData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            _image = new NativeMiplImage(Module1.CreateImage(data.Width, data.Height, data.Pixels));
        }

        public Size GetSize() => new Size(GetWidth(), GetHeight());

        /// <summary>
        /// The stand-in engine reads no raw files, so no image it holds is raw.
        /// </summary>
        public bool GetIsRaw() => false;

        public BitmapSource GetImage() => GetImageData().GetImage(Size.Empty);

        public BitmapSource GetImage(ColorContext colorContext, string colorProfile) => GetImage();

        public BitmapSource GetThumbnail(Size size) => GetImageData().GetImage(size);

        public BitmapSource GetThumbnailWithRawDevelop(Size size) => GetThumbnail(size);

        public unsafe MiplImageData GetImageData()
        {
            var pixels = MiplImageHelpers.ImageGetPixels(_image.op_MemberSelection());
            GC.KeepAlive(this);
            return new MiplImageData(GetWidth(), GetHeight(), pixels);
        }

        /// <summary>
        /// Width and height, then the deflated pixels.
        /// </summary>
        public List<byte> GetCompressedData()
        {
            var data = GetImageData();
            using (var stream = new MemoryStream())
            {
                stream.Write(BitConverter.GetBytes(data.Width));
                stream.Write(BitConverter.GetBytes(data.Height));
                using (var deflate = new DeflateStream(stream, CompressionLevel.Fastest, true))
                {
                    deflate.Write(data.Pixels);
                }

                return new List<byte>(stream.ToArray());
            }
        }

        /// <summary>
        /// The stand-in engine reads no metadata.
        /// </summary>
        public ExifDataWrapper GetExifData() => null;

        /// <summary>
        /// Image-specific defaults come from the engine's raw development; the stand-in has none.
        /// </summary>
        public float GetImageSpecificDefaultParameter(string effectName, string parameterName) => 0f;

        /// <summary>
        /// The white balance the engine measures; the stand-in engine measures none and reports
        /// daylight (6500 K) without tint, for the whole image and for every point or pixel.
        /// </summary>
        public TemperatureTintData GetTemperatureTintForImage() => _imageTemperatureTint ?? new TemperatureTintData { Temperature = 6500, Tint = 0 };

        public TemperatureTintData GetTemperatureTintForImagePoint(Point point) => GetTemperatureTintForImage();

        public TemperatureTintData GetTemperatureTintForImagePixel(PixelRGBFloat pixel) => GetTemperatureTintForImage();
    }
}
