namespace Common.Infrastructure.Common.Document
{
    /// <summary>
    /// Keys of a crop description in a document's history, as the history writes them.
    /// </summary>
    public static class PlistTagConst
    {
        public const string ASPECT_RATIO_HEIGHT = "aspectRatioHeight";
        public const string ASPECT_RATIO_WIDTH = "aspectRatioWidht";
        public const string CROP_RECT_HEIGHT = "cropRectHeight";
        public const string CROP_RECT_WIDTH = "cropRectWidht";
        public const string CROP_RECT_X = "cropRectX";
        public const string CROP_RECT_Y = "cropRectY";
        public const string IMAGE_SIZE_HEIGHT = "imageSizeHeight";
        public const string IMAGE_SIZE_WIDTH = "imageSizeWidht";
        public const string ROTATION = "rotation";
    }
}
