using System.IO;
using System.Linq;

namespace Common.Files.Helpers
{
    /// <summary>
    /// The video files the program opens, known by their extensions.
    /// </summary>
    public static class VideoFileTypes
    {
        private static readonly string[] VideoExtensions = { ".mp4", ".mov", ".m4v", ".avi", ".wmv", ".mkv", ".mts", ".m2ts", ".3gp" };

        public static bool CheckFileName(string fileName)
        {
            return VideoExtensions.Contains(Path.GetExtension(fileName ?? string.Empty).ToLowerInvariant());
        }

        /// <summary>
        /// The patterns of the video files, each followed by ';' ("*.mp4;*.mov;").
        /// </summary>
        public static string GetAllExtensions()
        {
            return string.Concat(VideoExtensions.Select(x => "*" + x + ";"));
        }

        public static string GetVideoExtensionFilterForOpenFileDialog()
        {
            return "Videos|" + string.Join(";", VideoExtensions.Select(x => "*" + x));
        }
    }
}
