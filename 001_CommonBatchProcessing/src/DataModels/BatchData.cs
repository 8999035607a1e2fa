using System.Collections.Generic;
using Common.Core.Interfaces.Filters;

namespace Common.BatchProcessing.DataModels
{
    /// <summary>
    /// What the pages of one batch hand on to each other: the files, their settings and, after
    /// processing, the files that failed.
    /// </summary>
    public class BatchData
    {
        public List<string> Files { get; set; } = new List<string>();

        public BatchSettings Settings { get; set; } = new BatchSettings();

        public BracketSettings BracketSettings { get; set; } = new BracketSettings();

        /// <summary>
        /// The preset applied to every image, with its amount from 0 to 1; null for none.
        /// </summary>
        public IFiltersGroupDTO Preset { get; set; }

        public int ProcessedCount { get; set; }

        /// <summary>
        /// The files that failed, each with its error message.
        /// </summary>
        public Dictionary<string, string> Errors { get; } = new Dictionary<string, string>();
    }
}
