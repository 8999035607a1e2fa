using System.Windows.Media;

namespace Common.Native.Models
{
    /// <summary>
    /// The monitor the program draws on: its DPI and colour profile. The program sets them when
    /// the window appears or moves; until then the defaults apply.
    /// </summary>
    public static class MonitorInfo
    {
        public const double DefaultDpi = 96.0;

        public static double Dpi { get; set; } = DefaultDpi;

        /// <summary>
        /// The monitor's colour context, null while unknown.
        /// </summary>
        public static ColorContext ColorContext { get; set; }

        /// <summary>
        /// The path of the monitor's colour profile as the image engine takes it, null while
        /// unknown.
        /// </summary>
        public static string MiplColorProfile { get; set; }

        public static string ColorProfile
        {
            get => MiplColorProfile;
            set => MiplColorProfile = value;
        }

        /// <summary>
        /// The profile the engine takes while the monitor's is unknown: Windows' sRGB profile.
        /// </summary>
        public const string DefaultColorProfile = "sRGB Color Space Profile.icm";
    }
}
