/*
 * Plain description of a panel group: its identifier, type, hint and two gradient color strings.
 */
using Luminar.Filters.DataModels.PanelItems;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsGroups.DataModels
{
    public class GroupInfo : IGroupInfo
    {
        [JsonProperty(nameof(Identifier))]
        public string Identifier { get; }

        [JsonProperty(nameof(Type))]
        public string Type { get; }

        [JsonProperty(nameof(Hint))]
        public string Hint { get; }

        [JsonProperty(nameof(StartGradientColor))]
        public string StartGradientColor { get; }

        [JsonProperty(nameof(EndGradientColor))]
        public string EndGradientColor { get; }

        /// <summary>
        /// The properties are get-only, so Json.NET fills them through this constructor, matching
        /// JSON keys to parameter names without regard to case.
        /// </summary>
        [JsonConstructor]
        public GroupInfo(string identifier, string type, string hint, string startGradientColor, string endGradientColor)
        {
            Identifier = identifier;
            Type = type;
            Hint = hint;
            StartGradientColor = startGradientColor;
            EndGradientColor = endGradientColor;
        }
    }
}
