using System.Collections.Generic;
using Newtonsoft.Json;

namespace Luminar.GuidedTutorial.Models
{
    /// <summary>
    /// One chapter of a guided tutorial, containing an ordered list of steps.
    /// </summary>
    public sealed class ChapterModel
    {
        /// <summary>
        /// Chapter identifier inside the tutorial.
        /// </summary>
        [JsonProperty("chapter_id")]
        public string ChapterId { get; set; }

        /// <summary>
        /// Display order of the chapter.
        /// </summary>
        [JsonProperty("index")]
        public int Index { get; set; }

        /// <summary>
        /// Localization key for the chapter title.
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Localization key for the chapter description.
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Ordered steps inside the chapter.
        /// </summary>
        [JsonProperty("steps")]
        public List<StepModel> Steps { get; set; }
    }
}
