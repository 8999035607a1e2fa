using Common.Infrastructure.Enums;

namespace Common.Infrastructure.DataModels
{
    /// <summary>
    /// An entry of the crop panel's aspect list: a crop mode, and for a custom ratio its width and
    /// height.
    /// </summary>
    public class CropModeItemDataModel
    {
        public CropModeEnum CropMode { get; }

        public double? Width { get; }

        public double? Height { get; }

        public CropModeItemDataModel(CropModeEnum cropMode)
        {
            CropMode = cropMode;
        }

        public CropModeItemDataModel(CropModeEnum cropMode, double width, double height)
            : this(cropMode)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// A custom ratio as "width:height", the form the recent ratios are kept in (with spaces
        /// around the colon when asked); other modes by their name.
        /// </summary>
        public string ToString(bool withSpaces)
        {
            if (!Width.HasValue || !Height.HasValue)
            {
                return CropMode.ToString();
            }

            return withSpaces ? $"{Width} : {Height}" : $"{Width}:{Height}";
        }
    }
}
