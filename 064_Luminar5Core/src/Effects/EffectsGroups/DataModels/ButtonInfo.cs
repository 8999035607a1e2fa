/*
 * Models the edit panel's top-level buttons as read from JSON; each one builds its own tab button
 * through a factory. The base class keeps the button type and hint, and each subclass picks which
 * factory method builds the button. The factory is not part of the JSON, so it has to be assigned
 * before Create is called.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Enums;
using Luminar.Filters.DataModels.PanelItems;
using Luminar.Filters.Tabs;
using Luminar.Filters.Tabs.Buttons;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsGroups.DataModels
{
    public abstract class ButtonInfo : IButtonInfo
    {
        [JsonProperty(nameof(Identifier))]
        public ButtonType Identifier { get; }

        [JsonProperty(nameof(Hint))]
        public string Hint { get; }

        protected ButtonInfo(ButtonType identifier, string hint)
        {
            Identifier = identifier;
            Hint = hint;
        }

        [JsonIgnore]
        public IFiltersTabsFactory TabsFactory { get; set; }

        public abstract ITabButton<IEditTabViewModel> Create();
    }

    class ToolsButtonInfo : ButtonInfo, IExtendedButtonInfo
    {
        [JsonProperty(nameof(Items))]
        public List<IExtendedGroupInfo> Items { get; }

        [JsonConstructor]
        public ToolsButtonInfo(ButtonType identifier, string hint, List<IGroupInfo> items) : base(identifier, hint)
        {
            // Group entries that are not IExtendedGroupInfo are dropped here, so only extended
            // groups reach the tools button.
            Items = items.OfType<IExtendedGroupInfo>().ToList();
        }

        public override ITabButton<IEditTabViewModel> Create() => TabsFactory.CreateToolsButton(Items, Hint);
    }

    class EditsButtonInfo : ButtonInfo, IExtendedButtonInfo
    {
        [JsonProperty(nameof(Items))]
        public List<IExtendedGroupInfo> Items { get; }

        [JsonConstructor]
        public EditsButtonInfo(ButtonType identifier, string hint) : base(identifier, hint){ }

        /// <summary>
        /// Builds the button from the hint alone; no group list is passed to the factory.
        /// </summary>
        public override ITabButton<IEditTabViewModel> Create() => TabsFactory.CreateEditsButton(Hint);
    }
}
