/*
 * Supplies the full image context menus used when an image can be accessed, one list per gallery
 * view: collection, folder, recent, smart filter and calendar. Each Init override assembles menu
 * entries from the inherited Get*MenuItem factory methods, placing
 * MenuItemsCollection.MenuItemsSeparator between groups. All five lists share the same leading
 * block of flag, rating, color, rotate, adjustment, export and go-to, and all end with trash and
 * show-in-explorer. They differ only in the group just before trash, so view-specific changes
 * belong in that middle section.
 */
using System.Collections.Generic;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.MenuItems;
using Common.MVVM.DataModels.Abstract;
using Luminar.DAM.Gallery.Interfaces;

namespace Luminar.DAM.Gallery.MenuItems.Image
{
    /// <summary>
    /// Registered as IAccessibleImageMenuItems, which lets a caller choose this menu set instead of
    /// the shorter non-accessible one.
    /// </summary>
    public class DAMAccessibleImageMenuItems :
        ImageMenuItemsBase, IAccessibleImageMenuItems
    {
        /// <summary>
        /// Holds no state of its own and only hands the event mediator container to the base class.
        /// </summary>
        public DAMAccessibleImageMenuItems( IEventMediatorContainer events ) : base ( events ) { }

        /// <summary>
        /// The collection view is the only variant here that offers delete-from-album; every other
        /// view has create-collection in that slot.
        /// </summary>
        public override List<ICommonMenuItem> InitCollectionItems()
        {
            // A new list is returned on every call, so a caller that edits the result does not
            // change later menus.
            return new List<ICommonMenuItem>
                   {
                       GetSetFlagMenuItem(),
                       GetRatingMenuItem(),
                       GetSelectColorMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetRotateMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetAdjustmentMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetExportMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetGoToMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetDeleteFromAlbumMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetTrashMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetShowInExplorerMenuItem()
                   };
        }

        /// <summary>
        /// The folder list matches the smart filter and calendar lists entry for entry, so a change
        /// meant for all three must be made in each method.
        /// </summary>
        public override List<ICommonMenuItem> InitFolderItems()
        {
            return new List<ICommonMenuItem>
                   {
                       GetSetFlagMenuItem(),
                       GetRatingMenuItem(),
                       GetSelectColorMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetRotateMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetAdjustmentMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetExportMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetGoToMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetCreateCollectionMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetTrashMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetShowInExplorerMenuItem()
                   };
        }

        /// <summary>
        /// The recent list is the only variant that adds remove-from-opened-images, placed directly
        /// before trash with no separator so the two removal actions form one group.
        /// </summary>
        public override List<ICommonMenuItem> InitRecentItems()
        {
            return new List<ICommonMenuItem>
                   {
                       GetSetFlagMenuItem(),
                       GetRatingMenuItem(),
                       GetSelectColorMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetRotateMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetAdjustmentMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetExportMenuItem(),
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
        /// Same entries and order as the folder and calendar lists.
        /// </summary>
        public override List<ICommonMenuItem> InitSmartFilterItems()
        {
            return new List<ICommonMenuItem>
                   {
                       GetSetFlagMenuItem(),
                       GetRatingMenuItem(),
                       GetSelectColorMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetRotateMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetAdjustmentMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetExportMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetGoToMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetCreateCollectionMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetTrashMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetShowInExplorerMenuItem()
                   };
        }

        /// <summary>
        /// Same entries and order as the folder and smart filter lists; no calendar-specific items
        /// are added.
        /// </summary>
        public override List<ICommonMenuItem> InitCalendarItems()
        {
            return new List<ICommonMenuItem>
                   {
                       GetSetFlagMenuItem(),
                       GetRatingMenuItem(),
                       GetSelectColorMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetRotateMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetAdjustmentMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetExportMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetGoToMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetCreateCollectionMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetTrashMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetShowInExplorerMenuItem()
                   };
        }
    }
}
