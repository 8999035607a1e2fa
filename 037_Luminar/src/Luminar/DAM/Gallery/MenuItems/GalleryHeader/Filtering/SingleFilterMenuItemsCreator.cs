/*
 * Builds the single-select filter menu as a flat list of text-only entries. The list holds all
 * photos, the flag states, each star rating, each color label and the edited filter, with the
 * shared separator between groups. Star captions from four down to one read as thresholds, such as
 * "3 Stars or More", while five stars stays exact. Other types use their translated enum
 * description.
 */
using System.Collections.Generic;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.MenuItems;
using Common.Localizer.Helpers;
using Luminar.DAM.Infrastructure.Enums;
using Prism.Commands;

namespace Luminar.DAM.Gallery.MenuItems.GalleryHeader.Filtering
{
	public class SingleFilterMenuItemsCreator : FilterMenuItemsCreator
	{
		/// <summary>
		/// Cached all-photos entry, created text-only on the first call with that call's command
		/// and reused afterwards.
		/// </summary>
		private FilterMenuItem _allPhotosMenuItem;

		public SingleFilterMenuItemsCreator(
			IImageResourcesProvider resourcesProvider)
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
					return "4 Stars or More".Translate();

                case FilterTypeEnum.ThreeStarsFilter:
					return "3 Stars or More".Translate();

                case FilterTypeEnum.TwoStarsFilter:
					return "2 Stars or More".Translate();

                case FilterTypeEnum.OneStarFilter:
					return "1 Stars or More".Translate();

				default:
					// Covers zero stars, flags, colors and the edited filter.
					return filterType.GetDescription().Translate();
			}
		}


		public override FilterMenuItem GetAllPhotosMenuItem(DelegateCommandBase command)
		{
			return _allPhotosMenuItem ?? (_allPhotosMenuItem = CreateItem(FilterTypeEnum.DisplayAllFilter, command));
		}

		public override IEnumerable<ICommonMenuItem> GetItems(DelegateCommandBase command)
		{
			// Every entry here goes through the caption-only CreateItem overload, so none has an
			// icon. Stars and colors are top-level entries rather than grouped children, and only
			// HasEditorChanges is offered, not HasNoEditorChanges.
			return new List<ICommonMenuItem>
			{
				GetAllPhotosMenuItem(command),
				MenuItemsSeparator,
				CreateItem(FilterTypeEnum.FlaggedFilter, command),
				MenuItemsSeparator,
				CreateItem(FilterTypeEnum.RejectedFilter, command),
				CreateItem(FilterTypeEnum.UnflaggedFilter, command),
				MenuItemsSeparator,
				CreateItem(FilterTypeEnum.FiveStarsFilter, command),
				CreateItem(FilterTypeEnum.FourStarsFilter, command),
				CreateItem(FilterTypeEnum.ThreeStarsFilter, command),
				CreateItem(FilterTypeEnum.TwoStarsFilter, command),
				CreateItem(FilterTypeEnum.OneStarFilter, command),
				CreateItem(FilterTypeEnum.ZeroStarsFilter, command),
				MenuItemsSeparator,
				CreateItem(FilterTypeEnum.ColorRedFilter, command),
				CreateItem(FilterTypeEnum.ColorYellowFilter, command),
				CreateItem(FilterTypeEnum.ColorGreenFilter, command),
				CreateItem(FilterTypeEnum.ColorBlueFilter, command),
				CreateItem(FilterTypeEnum.ColorPurpleFilter, command),
                CreateItem(FilterTypeEnum.ColorNoneFilter, command),
                MenuItemsSeparator,
                CreateItem(FilterTypeEnum.HasEditorChanges, command)
            };
		}
	}
}
