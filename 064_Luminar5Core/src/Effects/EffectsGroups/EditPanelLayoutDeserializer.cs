/*
 * Reads the edit panel layout JSON from the groups provider and turns it into a list of button
 * descriptions. The shared item converter is wrapped in two group converters, one producing
 * GroupInfo and one producing ExtendedGroupInfo. Both are passed, together with the tabs factory,
 * to the button converter that drives the deserialization.
 */
using Common.Infrastructure.Extensions;
using Luminar.Filters.DataModels.PanelItems;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Tabs;
using Luminar5.Core.Effects.EffectsGroups.DataModels;
using Luminar5.Core.Effects.JsonConverters;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Luminar5.Core.Effects.EffectsGroups
{
    class EditPanelLayoutDeserializer : IEditPanelLayoutDeserializer
    {
        private readonly IEffectsGroupsProvider _effectsGroupsProvider;
        private readonly ItemInfoConverter _itemInfoConverter;
        private readonly IFiltersTabsFactory _factory;

        public EditPanelLayoutDeserializer(IEffectsGroupsProvider effectsGroupsProvider, ItemInfoConverter itemInfoConverter, IFiltersTabsFactory factory)
        {
            _itemInfoConverter = itemInfoConverter;
            _factory = factory;
            _effectsGroupsProvider = effectsGroupsProvider;
        }

        public List<IButtonInfo> GetButtonsInfo()
        {
            var json = _effectsGroupsProvider.GetEffectsGroupsJson();
            // Both converters target IGroupInfo, and they are built anew on every call.
            var groupInfoConverter = new ConcreteClassConverter<GroupInfo, IGroupInfo>(_itemInfoConverter);
            var extendedGroupInfoConverter = new ConcreteClassConverter<ExtendedGroupInfo, IGroupInfo>(_itemInfoConverter);
            var buttonInfoConverter = new ButtonInfoJsonConverter(_factory, extendedGroupInfoConverter, groupInfoConverter);
            // Null button entries are removed, so callers get only the buttons that deserialized
            // to an object.
            return JsonConvert.DeserializeObject<List<IButtonInfo>>(json, buttonInfoConverter).WhereNotNull().ToList();
        }
    }
}
