using System;
using System.IO;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Unity;

namespace Luminar.DAM.Core.Models
{
    public static class DAMImageModelExtensions
    {
        /// <summary>
        /// Whether the image's file can be reached.
        /// </summary>
        public static bool GetIsAccessible(this IDAMImageModel model)
        {
            return model.GetIsImageAccessible();
        }

        /// <summary>
        /// Whether this version reads the image's current edit state: a state written by a newer
        /// version of the engine's states is not supported; one with no version is.
        /// </summary>
        public static bool GetIsSupportedCloudState(this IDAMImageModel model)
        {
            var stateVersion = model.CurrentState?.StateVersion;
            var supportedVersion = IOContainer.Instance.Resolve<IApplicationInfo>().MiplStateVersion;
            return !Version.TryParse(stateVersion, out var state) || !Version.TryParse(supportedVersion, out var supported) || state <= supported;
        }

        public static string GetFileNameWithoutExtension(this IDAMImageModel model)
        {
            return Path.GetFileNameWithoutExtension(model.GetFileName());
        }

        /// <summary>
        /// The aperture as it is written, "f/2.8"; empty when it is not known.
        /// </summary>
        public static string GetApertureAsString(this IDAMImageModel model)
        {
            float aperture = model.ImageAttributesModel?.Aperture ?? 0f;
            return aperture > 0 ? $"f/{aperture:0.##}" : string.Empty;
        }

        /// <summary>
        /// The exposure value rounded to one decimal; empty when it is not known.
        /// </summary>
        public static string GetExposureValue(this IDAMImageModel model)
        {
            float exposure = model.ImageAttributesModel?.ExposureValue ?? float.NaN;
            return float.IsNaN(exposure) || exposure == -999f ? string.Empty : $"{Math.Round(exposure, 1)}";
        }

        public static string GetFocalLength(this IDAMImageModel model)
        {
            float focalLength = model.ImageAttributesModel?.FocalLength ?? 0f;
            return focalLength > 0 ? $"{focalLength:0.##}" : string.Empty;
        }

        public static string GetISO(this IDAMImageModel model)
        {
            float iso = model.ImageAttributesModel?.ISO ?? 0f;
            return iso > 0 ? $"{iso}" : string.Empty;
        }

        /// <summary>
        /// The exposure time as it is written, "1/250" below a second; empty when it is not known.
        /// </summary>
        public static string GetShutterSpeedAsString(this IDAMImageModel model)
        {
            float shutterSpeed = model.ImageAttributesModel?.ShutterSpeed ?? 0f;
            if (shutterSpeed <= 0)
            {
                return string.Empty;
            }
            return shutterSpeed < 1 ? $"1/{Math.Round(1 / shutterSpeed)}" : $"{shutterSpeed:0.##}";
        }

        public static string GetWhiteBalance(this IDAMImageModel model)
        {
            return model.ImageAttributesModel?.WhiteBalanceIconType.ToString() ?? string.Empty;
        }
    }
}
