using System;
using System.Collections.Generic;
using Luminar.GuidedTutorial.Models.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Luminar.GuidedTutorial.Models
{
    /// <summary>
    /// Deserialized guided tutorial loaded from a tutorial directory.
    /// </summary>
    public sealed class GuidedTutorialModel
    {
        /// <summary>
        /// Unique tutorial identifier.
        /// </summary>
        [JsonProperty("tutorial_id")]
        public string TutorialId { get; set; }

        /// <summary>
        /// Schema version of the manifest.
        /// </summary>
        [JsonProperty("version")]
        public int Version { get; set; }

        /// <summary>
        /// Localization key for the tutorial title.
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Localization key for the tutorial description.
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Difficulty level.
        /// </summary>
        [JsonProperty("level")]
        [JsonConverter(typeof(StringEnumConverter))]
        public LevelEnum Level { get; set; }

        /// <summary>
        /// Genre tags (one or more image types).
        /// </summary>
        [JsonProperty("genre")]
        public List<GenreEnum> Genre { get; set; }

        /// <summary>
        /// Edit tool ids used during the tutorial.
        /// </summary>
        [JsonProperty("tools")]
        public List<string> Tools { get; set; }

        /// <summary>
        /// Topic tags.
        /// </summary>
        [JsonProperty("topics")]
        public List<TopicEnum> Topics { get; set; }

        /// <summary>
        /// Estimated completion time in minutes.
        /// </summary>
        [JsonProperty("estimated_minutes")]
        public int EstimatedMinutes { get; set; }

        /// <summary>
        /// Insertion timestamp.
        /// </summary>
        [JsonProperty("added_at")]
        public DateTimeOffset AddedAt { get; set; }

        /// <summary>
        /// Author name shown on the tutorial card.
        /// </summary>
        [JsonProperty("author")]
        public string Author { get; set; }

        /// <summary>
        /// Ambassador name and avatar shown on the tutorial card.
        /// </summary>
        [JsonProperty("ambassador")]
        public AmbassadorModel Ambassador { get; set; }

        /// <summary>
        /// Stock photo asset id packaged with the tutorial.
        /// </summary>
        [JsonProperty("photo_asset_id")]
        public string PhotoAssetId { get; set; }

        /// <summary>
        /// Optional downloadable assets.
        /// </summary>
        [JsonProperty("resources")]
        public ResourcesModel Resources { get; set; }

        /// <summary>
        /// Ordered chapters of the tutorial.
        /// </summary>
        [JsonProperty("chapters")]
        public List<ChapterModel> Chapters { get; set; }

        /// <summary>
        /// Absolute path to the tutorial directory on disk. Not read from JSON.
        /// </summary>
        [JsonIgnore]
        public string DirectoryPath { get; set; }

        /// <summary>
        /// Original (non-localized) tutorial name shown on cards and in analytics.
        /// Not read from JSON.
        /// </summary>
        [JsonIgnore]
        public string OriginalName { get; set; }
    }
}
