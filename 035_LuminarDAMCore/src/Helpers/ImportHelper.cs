using DBCoreWinWrapper;

namespace Luminar.DAM.Core.Helpers
{
    /// <summary>
    /// Which files the catalogue takes in: images the engine can read, of at least 50 by 50
    /// pixels.
    /// </summary>
    public static class ImportHelper
    {
        private const int MinImageSide = 50;

        public static bool IsFileSupported(ImageMetadata metadata)
        {
            return metadata != null && IsFileSupported(metadata.Width, metadata.Height);
        }

        public static bool IsFileSupported(int width, int height)
        {
            return width >= MinImageSide && height >= MinImageSide;
        }
    }
}
