/*
 * A group that also owns a list of items and can turn them into filter views. When the group is
 * constructed, each item is tagged with this group's Hint as its group identifier. When
 * IsReordable is true, views are created as copies, and FilterInfo places copies in the Favorites
 * group.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Extensions;
using Luminar.Filters.DataModels.PanelItems;
using Luminar.Filters.Interfaces;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsGroups.DataModels
{
    public class ExtendedGroupInfo : GroupInfo, IExtendedGroupInfo
    {
        [JsonProperty(nameof(Items))]
        public List<IItemInfo> Items { get; }

        [JsonIgnore]
        public bool IsReordable { get; }

        [JsonConstructor]
        public ExtendedGroupInfo(string identifier, string type, string hint, string startGradientColor, string endGradientColor, List<IItemInfo> items, bool isReordable = false) : base(identifier, type, hint, startGradientColor, endGradientColor)
        {
            Items = items;
            IsReordable = isReordable;
            InitItems();
        }

        public IEnumerable<IFilterView> GenerateViews()
        {
            // The result is deferred, so each enumeration creates the views again; null items and
            // items whose view fails are skipped.
            return Items.WhereNotNull().Select(x => x.CreateView(IsReordable)).WhereNotNull();
        }

        public void InitItems()
        {
            Items?.ForEachNullSafe(item =>
            {
                if (item != null)
                {
                    item.GroupIdentifier = Hint;
                }
            });
        }
    }
}
