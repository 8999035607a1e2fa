/*
 * Supplies reduced image context menus for each gallery view, used when an image cannot be
 * accessed. Compared with the accessible set, none of these lists offers rotate, adjustment or
 * export; they keep tagging (flag, rating, color) and go-to. The closing entries vary by view, so
 * each Init override below must be read on its own rather than assumed to match its siblings.
 */
using System.Collections.Generic;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.MenuItems;
using Common.MVVM.DataModels.Abstract;
using Luminar.DAM.Gallery.Interfaces;

namespace Luminar.DAM.Gallery.MenuItems.Image
{
    /// <summary>
    /// Registered as INonAccessibleImageMenuItems, the alternative to the accessible menu set for
    /// the same views.
    /// </summary>
    public class DAMNonAccessibleImageMenuItems : ImageMenuItemsBase, INonAccessibleImageMenuItems
    {
        public DAMNonAccessibleImageMenuItems( IEventMediatorContainer events ) : base ( events ) { }

        /// <summary>
        /// Shortest list: it ends at delete-from-album, with no trash or show-in-explorer entry.
        /// </summary>
        public override List<ICommonMenuItem> InitCollectionItems()
        {
            return new List<ICommonMenuItem>
                   {
                       GetSetFlagMenuItem(),
                       GetRatingMenuItem(),
                       GetSelectColorMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetGoToMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetDeleteFromAlbumMenuItem()
                   };
        }

        /// <summary>
        /// Ends at trash, with no show-in-explorer entry.
        /// </summary>
        public override List<ICommonMenuItem> InitFolderItems()
        {
            return new List<ICommonMenuItem>
                   {
                       GetSetFlagMenuItem(),
                       GetRatingMenuItem(),
                       GetSelectColorMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetGoToMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetCreateCollectionMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetTrashMenuItem()
                   };
        }

        /// <summary>
        /// Adds remove-from-opened-images directly before trash, with no separator between them,
        /// and ends with show-in-explorer.
        /// </summary>
        public override List<ICommonMenuItem> InitRecentItems()
        {
            return new List<ICommonMenuItem>
                   {
                       GetSetFlagMenuItem(),
                       GetRatingMenuItem(),
                       GetSelectColorMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetGoToMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetCreateCollectionMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetRemoveFromOpenedImagesMenuItem(),
                       GetTrashMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetShowInExplorerMenuItem()
                   };
        }

        /// <summary>
        /// Puts rating and color ahead of the flag, unlike every other list in both classes. It
        /// also carries remove-from-opened-images and show-in-explorer, so it matches the recent
        /// list apart from that order.
        /// </summary>
        public override List<ICommonMenuItem> InitSmartFilterItems()
        {
            return new List<ICommonMenuItem>
                   {
                       GetRatingMenuItem(),
                       GetSelectColorMenuItem(),
                       GetSetFlagMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetGoToMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetCreateCollectionMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetRemoveFromOpenedImagesMenuItem(),
                       GetTrashMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetShowInExplorerMenuItem()
                   };
        }

        /// <summary>
        /// Matches the folder list exactly and ends at trash.
        /// </summary>
        public override List<ICommonMenuItem> InitCalendarItems()
        {
            return new List<ICommonMenuItem>
                   {
                       GetSetFlagMenuItem(),
                       GetRatingMenuItem(),
                       GetSelectColorMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetGoToMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetCreateCollectionMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetTrashMenuItem()
                   };
        }
    }
}
