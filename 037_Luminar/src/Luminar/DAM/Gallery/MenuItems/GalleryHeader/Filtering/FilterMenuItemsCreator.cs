/*
 * Base for building the gallery header's filter menu. Derived creators supply the captions, the
 * all-photos entry and the top-level list, and they assemble entries with the protected helpers
 * here. Each helper fetches its icon through the image resources provider using one of the key
 * constants. It then wraps a filter type, an optional caption and the shared command into a
 * FilterMenuItem. The rating, color and edited helpers return a selectable parent item whose
 * children are the individual filters. Captions come from the abstract GetCaption, so the same
 * helpers produce different wording in each derived creator.
 */
using System.Collections.Generic;
using System.Windows;
using Common.Infrastructure.MenuItems;
using Common.Localizer.Helpers;
using Common.MVVM.DataModels;
using Luminar.DAM.Infrastructure.Enums;
using Prism.Commands;
using Unity;

namespace Luminar.DAM.Gallery.MenuItems.GalleryHeader.Filtering
{
	public abstract class FilterMenuItemsCreator
	{
		/// <summary>
		/// Keys looked up in the application resources. Each must name a FrameworkElement resource,
		/// because the provider casts the lookup result to that type.
		/// </summary>
		public const string StarImageKey = "StarFilteringImage";
		public const string Stars5ImageKey = "Stars5FilteringImage";
		public const string Stars4ImageKey = "Stars4FilteringImage";
		public const string Stars3ImageKey = "Stars3FilteringImage";
		public const string Stars2ImageKey = "Stars2FilteringImage";
		public const string Stars1ImageKey = "Stars1FilteringImage";
		public const string Stars0ImageKey = "Stars0FilteringImage";
		public const string AllPhotosImageKey = "AllPhotosFilteringImage";
		public const string HeartImageKey = "HeartFilteringImage";
		public const string RejectedImageKey = "RejectedFilteringImage";
		public const string UnmarkedImageKey = "UnmarkedFilteringImage";
		public const string EditedImageKey = "EditedFilteringImage";
		public const string ColorImageKey = "ColorFilteringImage";
		public const string RedImageKey = "RedColorFilteringImage";
		public const string YellowImageKey = "YellowColorFilteringImage";
		public const string GreenImageKey = "GreenColorFilteringImage";
		public const string BlueImageKey = "BlueColorFilteringImage";
		public const string PurpleImageKey = "PurpleColorFilteringImage";
		public const string UnlabeledImageKey = "UnlabeledColorFilteringImage";

		/// <summary>
		/// Used for every icon lookup made by the helpers below.
		/// </summary>
		private readonly IImageResourcesProvider _resourcesProvider;

		/// <summary>
		/// A single separator created per creator. The derived GetItems lists place this same
		/// instance at every separator position.
		/// </summary>
		protected readonly ICommonMenuItem MenuItemsSeparator;

		
		/// <summary>
		/// Nothing is cached here, so the text is whatever Translate returns at the moment a menu
		/// is built.
		/// </summary>
		private string ColorLabelText
		{
			get { return "Color Label".Translate(); }
		}

		private string EditedText
		{
			get { return "Edited".Translate(); }
		}

		private string RatingText
		{
			get { return "Rating".Translate(); }
		}
		
		[InjectionConstructor]
		protected FilterMenuItemsCreator(IImageResourcesProvider resourcesProvider)
		{
			_resourcesProvider = resourcesProvider;
			MenuItemsSeparator = new MenuSeparator();
		}

		/// <summary>
		/// Maps a filter type to display text. CreateItemWithCaption and the caption-only
		/// CreateItem overload both call it.
		/// </summary>
		public abstract string GetCaption(FilterTypeEnum filterType);

		public abstract FilterMenuItem GetAllPhotosMenuItem(DelegateCommandBase command);

		public abstract IEnumerable<ICommonMenuItem> GetItems(DelegateCommandBase command);

		protected ICommonMenuItem CreateRatingMenuItem(DelegateCommandBase command)
		{
			var caption = RatingText;
			var img = _resourcesProvider.GetResourceByKey(StarImageKey);

			// The six star children use the icon-only CreateItem overload, so GetCaption is never
			// asked for their text.
			var item = new MenuSelectableItem(caption, img)
			{
				Children = new List<ICommonMenuItem>
				{
					CreateItem(FilterTypeEnum.FiveStarsFilter, Stars5ImageKey, command),
					CreateItem(FilterTypeEnum.FourStarsFilter, Stars4ImageKey, command),
					CreateItem(FilterTypeEnum.ThreeStarsFilter, Stars3ImageKey, command),
					CreateItem(FilterTypeEnum.TwoStarsFilter, Stars2ImageKey, command),
					CreateItem(FilterTypeEnum.OneStarFilter, Stars1ImageKey, command),
					CreateItem(FilterTypeEnum.ZeroStarsFilter, Stars0ImageKey, command)
				}
			};

			return item;
		}

		protected ICommonMenuItem CreateColorMenuItem(DelegateCommandBase command)
		{
			var caption = ColorLabelText;
			var img = _resourcesProvider.GetResourceByKey(ColorImageKey);

			// Color children go through CreateItemWithCaption, so each one carries both a caption
			// and an icon.
			var item = new MenuSelectableItem(caption, img)
			{
				Children = new List<ICommonMenuItem>
				{
					CreateItemWithCaption(FilterTypeEnum.ColorRedFilter, RedImageKey, command),
					CreateItemWithCaption(FilterTypeEnum.ColorYellowFilter, YellowImageKey, command),
					CreateItemWithCaption(FilterTypeEnum.ColorGreenFilter, GreenImageKey, command),
					CreateItemWithCaption(FilterTypeEnum.ColorBlueFilter, BlueImageKey, command),
					CreateItemWithCaption(FilterTypeEnum.ColorPurpleFilter, PurpleImageKey, command),
					CreateItemWithCaption(FilterTypeEnum.ColorNoneFilter, UnlabeledImageKey, command)
				}
			};

			return item;
		}

		protected ICommonMenuItem CreateEditedMenuItem(DelegateCommandBase command)
		{
            var caption = EditedText;
            var img = _resourcesProvider.GetResourceByKey(EditedImageKey);

			// Edited children use the caption-only overload, so they show text with a null image.
			var item = new MenuSelectableItem(caption, img)
			{
				Children = new List<ICommonMenuItem>
				{
                    CreateItem(FilterTypeEnum.HasEditorChanges, command),
                    CreateItem(FilterTypeEnum.HasNoEditorChanges, command)
				}
			};

			return item;
		}

		protected FilterMenuItem CreateFlaggedMenuItem(DelegateCommandBase command)
		{
			return CreateItemWithCaption(FilterTypeEnum.FlaggedFilter, HeartImageKey, command);
		}

		protected FilterMenuItem CreateRejectedMenuItem(DelegateCommandBase command)
		{
			return CreateItemWithCaption(FilterTypeEnum.RejectedFilter, RejectedImageKey, command);
		}

		protected FilterMenuItem CreateUnmarkedMenuItem(DelegateCommandBase command)
		{
			return CreateItemWithCaption(FilterTypeEnum.UnflaggedFilter, UnmarkedImageKey, command);
		}

		/// <summary>
		/// Combines the GetCaption text with the icon found under imageKey.
		/// </summary>
		protected FilterMenuItem CreateItemWithCaption(FilterTypeEnum filterType, string imageKey, DelegateCommandBase command)
		{
			var caption = GetCaption(filterType);
			var img = _resourcesProvider.GetResourceByKey(imageKey);

			return new FilterMenuItem(filterType, caption, command, img);
		}

		/// <summary>
		/// Passes null as the image to produce a text-only entry.
		/// </summary>
		protected FilterMenuItem CreateItem(FilterTypeEnum filterType, DelegateCommandBase command)
		{
			var caption = GetCaption(filterType);

			return new FilterMenuItem(filterType, caption, command, null);
		}

		/// <summary>
		/// Builds an icon-only entry: only the filter type, command and image reach the
		/// FilterMenuItem constructor, and GetCaption is not called.
		/// </summary>
		protected FilterMenuItem CreateItem(FilterTypeEnum filterType, string imageKey, DelegateCommandBase command)
		{
			var img = _resourcesProvider.GetResourceByKey(imageKey);

			return new FilterMenuItem(filterType, command, img);
		}
		
	}

}
