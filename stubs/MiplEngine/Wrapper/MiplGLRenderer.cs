// Stand-in for the engine's GL renderer (part of the image engine, not rebuilt): it makes no image
// info of a bitmap, as the stand-in composer makes no previews, so callers go on without one.
using System.Windows.Media.Imaging;
using Common.ImageProcessing.Primitives;

namespace MiplWrapper
{
    public static class MiplGLRenderer
    {
        /// <summary>
        /// The engine's image info of a bitmap, in the colour profile given; none here.
        /// </summary>
        public static ICommonImageInfo CreatedNewImageInfo(BitmapSource source, string colorProfile) => null;
    }
}
