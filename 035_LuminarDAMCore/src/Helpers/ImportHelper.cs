using DBCoreWinWrapper;

namespace Luminar.DAM.Core.Helpers
{
    /// <summary>
    /// Which files the catalogue takes in: videos, and images the engine can read, of at least 50
    /// by 50 pixels.
    /// </summary>
    public static class ImportHelper
    {
        private const int MinImageSide = 50;

        public static bool IsFileSupported(ImageMetadata metadata)
        {
            // A video's size is read after its import.
            return metadata != null && (Common.Files.Helpers.VideoFileTypes.CheckFileName(metadata.FileInfo?.Name) || IsFileSupported(metadata.Width, metadata.Height));
        }

        public static bool IsFileSupported(int width, int height)
        {
            return width >= MinImageSide && height >= MinImageSide;
        }
    }
}
