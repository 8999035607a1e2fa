using System.IO;

namespace DBCoreWinWrapper
{
    /// <summary>
    /// The metadata read from one image file for its import into the catalogue (the images of a folder tree node).
    /// </summary>
    public class ImageMetadata
    {
        public ImageMetadata(FileInfo fileInfo, int width, int height, DBExivImgAttribWrapper attributes)
        {
            FileInfo = fileInfo;
            Width = width;
            Height = height;
            Attributes = attributes;
        }

        public FileInfo FileInfo { get; }

        public int Width { get; }

        public int Height { get; }

        public DBExivImgAttribWrapper Attributes { get; }
    }
}
