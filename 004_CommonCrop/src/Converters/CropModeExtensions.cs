using Common.Infrastructure.Enums;
using Common.Localizer.Helpers;

namespace Common.Crop.Converters
{
    /// <summary>
    /// Names a crop mode: as the enum names it, or in the interface language.
    /// </summary>
    public static class CropModeExtensions
    {
        public static string GetCropModeName(this CropModeEnum cropMode, bool isLocalized)
        {
            var name = cropMode.ToString();
            return isLocalized ? name.Translate() : name;
        }
    }
}
