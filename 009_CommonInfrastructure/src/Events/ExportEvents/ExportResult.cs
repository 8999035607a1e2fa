/*
 * Describes one finished export through get-only properties that the constructor sets once. Only
 * result and canShowActivation are required; the other values default to zero, null, an empty
 * array or false.
 */
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Events.ExportEvents
{
    /// <summary>
    /// How an export ended, with the files it wrote. ExportFinished carries its result.
    /// </summary>
    public class ExportResult
    {
        public ExportResult(ExportResultEnum result, bool canShowActivation, int count = 0, string folderPath = null,
            string[] fileNames = null, bool isShare = false, bool canShowFolder = false)
        {
            Result = result;
            CanShowActivation = canShowActivation;
            // Stored as given and not checked against FileNames.Length.
            Count = count;
            FolderPath = folderPath;
            // A null fileNames becomes an empty array, so FileNames is never null and can be
            // iterated directly.
            FileNames = fileNames ?? new string[0];
            IsShare = isShare;
            CanShowFolder = canShowFolder;
        }

        public ExportResultEnum Result { get; }

        public bool CanShowActivation { get; }

        public int Count { get; }

        public string FolderPath { get; }

        public string[] FileNames { get; }

        public bool IsShare { get; }

        public bool CanShowFolder { get; }

        /// <summary>
        /// Lets a result stand where an ExportResultEnum is expected, for example in a comparison.
        /// Converting a null ExportResult throws NullReferenceException.
        /// </summary>
        public static implicit operator ExportResultEnum(ExportResult result) => result.Result;
    }
}
