using Common.Infrastructure.Enums;

namespace Common.Infrastructure.DataModels
{
    /// <summary>
    /// A crop aspect mode; the custom width and height give the ratio of a custom mode and are
    /// NaN when there is none.
    /// </summary>
    public class CropMode
    {
        public CropModeEnum Mode { get; }

        public double CustomModeWidth { get; }

        public double CustomModeHeight { get; }

        public CropMode(CropModeEnum mode, double customModeWidth, double customModeHeight)
        {
            Mode = mode;
            CustomModeWidth = customModeWidth;
            CustomModeHeight = customModeHeight;
        }

        public CropMode(CropModeItemDataModel mode, double customModeWidth, double customModeHeight)
            : this(mode.CropMode, customModeWidth, customModeHeight)
        {
        }
    }
}
