using System.IO;

namespace Luminar.DAM.Core.Helpers
{
    /// <summary>
    /// The names of a catalogue's previews: the database that keeps their records, beside the
    /// catalogue, their cache ids and their files in the previews folder beside it.
    /// </summary>
    public static class PreviewNameGenerator
    {
        private const string PreviewDbSuffix = "_previews";
        private const string PreviewsFolderName = "Previews";
        private const string PreviewExtension = ".jpg";

        public static string GetPreviewDbFilePath(string catalogFilePath)
        {
            return Path.Combine(Path.GetDirectoryName(catalogFilePath) ?? string.Empty,
                Path.GetFileNameWithoutExtension(catalogFilePath) + PreviewDbSuffix + ".db");
        }

        /// <summary>
        /// The cache id of an image's preview of a pixel size and edit state: "guid_size", and
        /// "_hash" for an edit state that has one.
        /// </summary>
        public static string GetCachePreviewId(string imageGuid, int previewSize, string stateHash)
        {
            return string.IsNullOrEmpty(stateHash) ? $"{imageGuid}_{previewSize}" : $"{imageGuid}_{previewSize}_{stateHash}";
        }

        /// <summary>
        /// The guid of the image whose preview has the cache id.
        /// </summary>
        public static string GetImageGuid(string previewId)
        {
            return previewId.Split('_')[0];
        }

        public static string GetPreviewsFolderPath(string catalogFolder)
        {
            return Path.Combine(catalogFolder, PreviewsFolderName);
        }

        public static string GetPreviewFilePathById(string catalogFolder, string previewId)
        {
            return Path.Combine(GetPreviewsFolderPath(catalogFolder), previewId + PreviewExtension);
        }

        public static string GetPreviewFilePath(string catalogFolder, string imageGuid, int previewSize, string stateHash)
        {
            return GetPreviewFilePathById(catalogFolder, GetCachePreviewId(imageGuid, previewSize, stateHash));
        }
    }
}
