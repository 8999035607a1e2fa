/*
 * Base for panel items keyed by an enum value, which is serialized as JSON "Identifier"; each
 * subclass builds its own filter view for a given parent group.
 */
using System;
using Luminar.Filters.DataModels.PanelItems;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsGroups.DataModels
{
    public abstract class ItemInfo<T>: IItemInfo
        where T : Enum
    {
        [JsonProperty("Identifier")]
        public abstract T Identifier { get; set; }

        public abstract IFilterView CreateView(FiltersGroupModel parent);
    }
}
