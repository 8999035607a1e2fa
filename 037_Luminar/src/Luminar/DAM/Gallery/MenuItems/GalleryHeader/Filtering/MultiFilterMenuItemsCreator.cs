/*
 * Builds the multi-select filter menu. It lists all photos, flagged, rejected and unmarked entries
 * with icons, then the rating, color label and edited groups, each holding its own sub-entries.
 * The shared separator sits between sections. Star captions read as exact ratings such as "4
 * Stars", and every other filter type falls back to its translated enum description.
 */
using System.Collections.Generic;
using Common.Infrastructure.Common.Extensions;
using Common.Localizer.Helpers;
using Luminar.DAM.Infrastructure.Enums;
using Prism.Commands;

namespace Luminar.DAM.Gallery.MenuItems.GalleryHeader.Filtering
{
	public class MultiFilterMenuItemsCreator : FilterMenuItemsCreator
    {
	    /// <summary>
	    /// Cached all-photos entry. The first GetAllPhotosMenuItem call creates it with that call's
	    /// command, and later calls return the same instance and ignore any command they pass.
	    /// </summary>
	    private FilterMenuItem _allPhotosMenuItem;
	    
		public MultiFilterMenuItemsCreator(IImageResourcesProvider resourcesProvider)
		: base(resourcesProvider)
        {   
        }

        public override string GetCaption(FilterTypeEnum filterType)
        {
            switch (filterType)
            {
                case FilterTypeEnum.FiveStarsFilter:
                    return "5 Stars".Translate();

                case FilterTypeEnum.FourStarsFilter:
                    return "4 Stars".Translate();

                case FilterTypeEnum.ThreeStarsFilter:
                    return "3 Stars".Translate();

                case FilterTypeEnum.TwoStarsFilter:
                    return "2 Stars".Translate();

                case FilterTypeEnum.OneStarFilter:
                    return "1 Star".Translate();

                // Zero stars and all non-star types, including flags, colors and edited states,
                // use the enum description.
                default:
                    return filterType.GetDescription().Translate();
            }
        }

        public override FilterMenuItem GetAllPhotosMenuItem(DelegateCommandBase command)
        {
	        return _allPhotosMenuItem ?? (_allPhotosMenuItem = CreateItemWithCaption(FilterTypeEnum.DisplayAllFilter, AllPhotosImageKey, command));
        }
        
        public override IEnumerable<Common.Infrastructure.MenuItems.ICommonMenuItem> GetItems(DelegateCommandBase command)
        {
			// A new list and fresh filter entries are built on every call, except the all-photos
			// entry, which is reused from the cache.
			return new List<Common.Infrastructure.MenuItems.ICommonMenuItem>
			{
				GetAllPhotosMenuItem(command),
				MenuItemsSeparator,
				CreateFlaggedMenuItem(command),
				MenuItemsSeparator,
				CreateRejectedMenuItem(command),
				CreateUnmarkedMenuItem(command),
				MenuItemsSeparator,
				CreateRatingMenuItem(command),
				MenuItemsSeparator,
				CreateColorMenuItem(command),
				MenuItemsSeparator,
				CreateEditedMenuItem(command)
			};
        }
    }
}
