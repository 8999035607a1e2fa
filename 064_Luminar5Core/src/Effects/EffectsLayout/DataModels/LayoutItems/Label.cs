/*
 * Layout item showing a title, built for items of type Label.
 */
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems
{
    internal class Label : LayoutItem
    {
        [JsonProperty("title")]
        public string Title { get; set; }
    }
}
