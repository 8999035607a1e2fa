using System.IO;

namespace Luminar.DAM.Core.Helpers
{
    /// <summary>
    /// The names of a catalogue's previews: the database that keeps their quality, beside the
    /// catalogue.
    /// </summary>
    public static class PreviewNameGenerator
    {
        private const string PreviewDbSuffix = "_previews";

        public static string GetPreviewDbFilePath(string catalogFilePath)
        {
            return Path.Combine(Path.GetDirectoryName(catalogFilePath) ?? string.Empty,
                Path.GetFileNameWithoutExtension(catalogFilePath) + PreviewDbSuffix + ".db");
        }
    }
}
