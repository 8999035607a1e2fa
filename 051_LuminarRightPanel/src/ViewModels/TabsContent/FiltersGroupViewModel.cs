/*
 * Specializes the base filter-group view model with a group descriptor that supplies its hint,
 * reorder flag, item list, views and gradient colors. Its overrides edit the descriptor's item
 * list when filters are removed or inserted and build views from the descriptor. They also color
 * each filter icon from the group's gradient, the filter count and the index, and flag the group
 * as paid by its identifier. BringIntoView is raised on request so that a view can scroll the
 * group into sight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.DataModels;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Interfaces;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Settings;
using Common.Infrastructure.Interfaces.Theme;
using Common.Web.Licensing;
using Luminar.Filters.DataModels.PanelItems;
using Luminar.Filters.Interfaces;
using Luminar.Filters.ViewModels;

namespace Luminar.RightPanel.ViewModels.TabsContent
{
    public class FiltersGroupViewModel : BaseFiltersGroupViewModel
    {
        private readonly IFilterIconsColorProvider _filterIconsColorProvider;
        private readonly IExtendedGroupInfo _groupInfo;

        public event Action BringIntoView;

        public FiltersGroupViewModel(
            IImageComposerStorage imageComposerStorage,
            IFiltersDTOFactory filtersDTOFactory,
            IFiltersFactory filtersFactory,
            IFilterIconsColorProvider filterIconsColorProvider,
            IFiltersAvailabilityProvider filtersAvailabilityProvider,
            IExtendedGroupInfo groupInfo,
            IDispatcher dispatcher,
            IDescriptionInfoProvider descriptionInfoProvider,
            ILicenseChecker licenseChecker)
            : base(imageComposerStorage, filtersDTOFactory, filtersFactory, filtersAvailabilityProvider, dispatcher, licenseChecker, descriptionInfoProvider, groupInfo.Hint, groupInfo.IsReordable)
        {
            _filterIconsColorProvider = filterIconsColorProvider;
            _groupInfo = groupInfo;
        }

        public Task OnNavigateToModuleAsync() => Task.CompletedTask;

        public void RaiseBringIntoView()
        {
            BringIntoView?.Invoke();
        }

        protected override IItemInfo RemoveGroupItem(FilterType filterType, bool isNeedRemove = true)
        {
            // Looks items up by identifier, and the first match wins.
            IItemInfo removedItem = _groupInfo.Items.FirstOrDefault(x => x.Identifier == filterType);

            // With isNeedRemove false this is only a lookup: the item is returned but stays in the
            // list. Null comes back when nothing matches.
            if (removedItem != null && isNeedRemove)
            {
                _groupInfo.Items.Remove(removedItem);
            }

            return removedItem;
        }

        protected override void AddGroupItem(IItemInfo item, int index)
        {
            // Null items and negative indexes are ignored without error. An index past the end is
            // not checked here and goes straight to Insert.
            if (item != null && index >= 0)
            {
                _groupInfo.Items.Insert(index, item);
            }
        }

        protected override List<IFilterView> CreateViews()
        {
            // ToList turns the generated sequence into a new list once.
            return _groupInfo.GenerateViews().ToList();
        }

        protected override string GetIconColor(int index)
        {
            // IconColor carries both gradient colors, Filters.Count and the index, so the
            // provider's result can change for the same index when the filter count changes.
            IconColor iconColor = CreateIconColor(index);
            return _filterIconsColorProvider.GetIconColor(iconColor);
        }

        private IconColor CreateIconColor(int index)
        {
            // The start and end gradient colors fill IconColor's first two arguments, which are
            // named type and category here.
            string type = _groupInfo.StartGradientColor;
            string category = _groupInfo.EndGradientColor;
            return new IconColor(type, category, Filters.Count, index);
        }
        
        /// <summary>
        /// Only a group whose identifier equals "Extensions" exactly (case-sensitive ordinal
        /// comparison) counts as paid.
        /// </summary>
        protected override bool CheckIsPaidTool() => _groupInfo.Identifier == "Extensions";
    }
}
