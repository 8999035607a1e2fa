using Common.Core.DTO;

namespace Common.Core.Models
{
    /// <summary>
    /// Values of normalized effects, kept as their distance from the image's own default so that they carry over to another image.
    /// </summary>
    public static class EffectDTONormalizeValueHelper
    {
        public static double NormalizeValue(NormalizedEffectDTO effect, double defaultValue)
        {
            return effect.Value - defaultValue;
        }

        public static double DenormalizeValue(NormalizedEffectDTO effect, double defaultValue)
        {
            return effect.NormalizedValue + defaultValue;
        }
    }
}
