using System.Collections.Generic;

namespace Luminar.UI.DataModels
{
    /// <summary>
    /// The technical analytics of one export: its photos and the time each phase took, in
    /// milliseconds.
    /// </summary>
    public class ExportDataModel
    {
        public int PhotosCount { get; set; }

        public long AllPhotosMiplCreateComposerTimeTotal { get; set; }

        public long AllPhotosMiplProcessingTimeTotal { get; set; }

        public long AllPhotosSaveTimeTotal { get; set; }

        public long TotalExportTime { get; set; }

        public List<CurrentPhotoExportDataModel> ExportedImages { get; } = new List<CurrentPhotoExportDataModel>();
    }
}
