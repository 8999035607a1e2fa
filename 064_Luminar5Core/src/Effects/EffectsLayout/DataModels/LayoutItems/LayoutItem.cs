/*
 * Abstract base of all layout items. Its converter picks the concrete subclass from each item's
 * type field.
 */
using Luminar5.Core.Effects.JsonConverters;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems
{
    [JsonConverter(typeof(LayoutItemConverter))]
    public abstract class LayoutItem
    {
    }
}
