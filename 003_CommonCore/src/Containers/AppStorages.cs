using Common.Core.DataModels;

namespace Common.Core.Containers
{
    /// <summary>
    /// What the program keeps for all its documents.
    /// </summary>
    public static class AppStorages
    {
        /// <summary>
        /// Settings of the running program that the editor core reads: how presets are stored and
        /// whether raw files are developed as they load. The program sets them at start.
        /// </summary>
        public static class AppSettings
        {
            public static ProcessingSettings ProcessingSettings { get; set; }

            public static bool IsRawDevelopApplyInLoadImage { get; set; }

            /// <summary>
            /// The program's icon, which its dialogs show.
            /// </summary>
            public static System.Uri AppIconUri { get; set; }

            /// <summary>
            /// The extension of a look file, such as ".lmp", or "lmp" without the dot.
            /// </summary>
            public static string GetPresetExtension(bool withDot)
            {
                var extension = ProcessingSettings.PresetFileExtension;
                return withDot ? extension : extension.TrimStart('.');
            }
        }
    }
}
