/*
 * Does the same layout deserialization as its base, except that Unity supplies a
 * PluginItemInfoConverter for the item entries.
 */
using Luminar.Filters.Tabs;
using Luminar5.Core.Effects.JsonConverters;
using Unity;

namespace Luminar5.Core.Effects.EffectsGroups
{
    class PluginEditPanelLayoutDeserializer : EditPanelLayoutDeserializer
    {
        /// <summary>
        /// InjectionConstructor makes Unity use this constructor when it resolves the type.
        /// </summary>
        [InjectionConstructor]
        public PluginEditPanelLayoutDeserializer(
            IEffectsGroupsProvider effectsGroupsProvider, 
            PluginItemInfoConverter itemInfoConverter, 
            IFiltersTabsFactory factory) : base(
                effectsGroupsProvider, 
                itemInfoConverter, 
                factory)
        {
        }
    }
}
