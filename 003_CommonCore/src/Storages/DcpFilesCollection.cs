using System;
using System.IO;
using System.Linq;
using Common.Infrastructure.Common;

namespace Common.Core.Storages
{
    /// <summary>
    /// The camera profiles shipped with the program, in its Data\DCP folder.
    /// </summary>
    public static class DcpFilesCollection
    {
        /// <summary>
        /// The path of the camera's profile, or an empty string when none is shipped for it.
        /// </summary>
        public static string GetDefaultProfile(string cameraName, string cameraModel)
        {
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "DCP");
            if (!Directory.Exists(folder))
            {
                return string.Empty;
            }

            var camera = DCPHelper.GetCanonizedDcpName($"{cameraName} {cameraModel}".Trim());
            return Directory.EnumerateFiles(folder, "*.dcp")
                .FirstOrDefault(path => string.Equals(DCPHelper.GetCanonizedDcpName(Path.GetFileNameWithoutExtension(path)), camera, StringComparison.OrdinalIgnoreCase))
                ?? string.Empty;
        }
    }
}
