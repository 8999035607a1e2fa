using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MiplWrapper
{
    /// <summary>
    /// An image read by the engine; MiplImage implements it.
    /// </summary>
    public interface IMiplImage : IDisposable
    {
        MiplImageLoadStateEnum GetLoadState();

        Size GetSize();

        bool GetIsRaw();

        BitmapSource GetImage();

        /// <summary>
        /// The image in the colours of the given colour context and profile.
        /// </summary>
        BitmapSource GetImage(ColorContext colorContext, string colorProfile);

        BitmapSource GetThumbnail(Size size);

        BitmapSource GetThumbnailWithRawDevelop(Size size);

        MiplImageData GetImageData();

        /// <summary>
        /// The image packed for the document's cache; a MiplImage made from it is the same image.
        /// </summary>
        List<byte> GetCompressedData();

        /// <summary>
        /// Null when the file carried no metadata the engine read.
        /// </summary>
        ExifDataWrapper GetExifData();

        float GetImageSpecificDefaultParameter(string effectName, string parameterName);

        TemperatureTintData GetTemperatureTintForImage();

        TemperatureTintData GetTemperatureTintForImagePoint(Point point);

        TemperatureTintData GetTemperatureTintForImagePixel(Common.ImageProcessing.Primitives.PixelRGBFloat pixel);
    }
}
