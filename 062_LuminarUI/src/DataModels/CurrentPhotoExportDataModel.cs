/*
 * Holds the timing record of one exported photo. The photo's GUID, whether a composer existed and
 * the two processing times are fixed when the object is built. The save outcome and its time have
 * setters, so they can be filled in after processing.
 */
namespace Luminar.UI.DataModels
{
    /// <summary>
    /// The technical analytics of one exported photo, in milliseconds.
    /// </summary>
    public class CurrentPhotoExportDataModel
    {
        public CurrentPhotoExportDataModel(string photoGuid, bool isComposerExists, long miplProcessingTime, long miplCreateComposerTime)
        {
            PhotoGuid = photoGuid;
            IsComposerExists = isComposerExists;
            MiplProcessingTime = miplProcessingTime;
            MiplCreateComposerTime = miplCreateComposerTime;
        }

        public string PhotoGuid { get; }

        public bool IsComposerExists { get; }

        public long MiplProcessingTime { get; }

        public long MiplCreateComposerTime { get; }

        public bool IsPhotoSaved { get; set; }

        /// <summary>
        /// Stays 0 until it is set.
        /// </summary>
        public long PhotoSaveTime { get; set; }
    }
}
