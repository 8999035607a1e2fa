/*
 * Builds the image context-menu item lists, one per kind of source: collection, folder, recent,
 * smart filter and calendar. Each Init method overrides a hook in ImageMenuItemsBase and assembles
 * items from the base's Get*MenuItem factories, placing the shared separator between groups. All
 * five lists begin with flag, rating and color, followed by rotate, adjustment, export and go-to.
 * All five end with trash and show-in-explorer, and they differ only in the source-specific entry
 * just before trash.
 */
using Luminar.DAM.Gallery.MenuItems.Image;
using Luminar.DAM.Gallery.Interfaces;
using Common.Infrastructure.OldInterfaces;
using System.Collections.Generic;
using Common.Infrastructure.MenuItems;
using Common.MVVM.DataModels.Abstract;
using Common.Infrastructure.Interfaces;

namespace Luminar4.MainContent.MenuItems.Image
{
    public class AccessibleImageMenuItems : ImageMenuItemsBase, IAccessibleImageMenuItems
    {
        /// <summary>
        /// The event mediator container is only passed through to ImageMenuItemsBase, and this
        /// class keeps no fields of its own.
        /// </summary>
        public AccessibleImageMenuItems(IEventMediatorContainer events)
            : base(events)
        { }

        /// <summary>
        /// The collection list uses GetDeleteFromAlbumMenuItem where the folder, recent, smart
        /// filter and calendar lists use GetCreateCollectionMenuItem. A new list is built on every
        /// call.
        /// </summary>
        public override List<ICommonMenuItem> InitCollectionItems()
        {
            return new List<ICommonMenuItem>(){
                GetSetFlagMenuItem(),
                GetRatingMenuItem(), GetSelectColorMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetRotateMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetAdjustmentMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetExportMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetGoToMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetDeleteFromAlbumMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetTrashMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetShowInExplorerMenuItem()
            };
        }

        /// <summary>
        /// The folder, smart filter and calendar methods build the same sequence, so editing only
        /// one of them makes that list diverge from the other two.
        /// </summary>
        public override List<ICommonMenuItem> InitFolderItems()
        {
            return new List<ICommonMenuItem>(){
                GetSetFlagMenuItem(),
                GetRatingMenuItem(), GetSelectColorMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetRotateMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetAdjustmentMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetExportMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetGoToMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetCreateCollectionMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetTrashMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetShowInExplorerMenuItem()
            };
        }

        /// <summary>
        /// The recent list is the only one here with GetRemoveFromSingleImageEditsMenuItem. It sits
        /// in the same group as trash with no separator between them, so the two appear side by
        /// side.
        /// </summary>
        public override List<ICommonMenuItem> InitRecentItems()
        {
            return new List<ICommonMenuItem>(){
                GetSetFlagMenuItem(),
                GetRatingMenuItem(), GetSelectColorMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetRotateMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetAdjustmentMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetExportMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetGoToMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetCreateCollectionMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetRemoveFromSingleImageEditsMenuItem(),
                GetTrashMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetShowInExplorerMenuItem()
            };
        }

        /// <summary>
        /// This is the same sequence as the folder list, including create-collection before trash.
        /// </summary>
        public override List<ICommonMenuItem> InitSmartFilterItems()
        {
            return new List<ICommonMenuItem>(){
                GetSetFlagMenuItem(),
                GetRatingMenuItem(), GetSelectColorMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetRotateMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetAdjustmentMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetExportMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetGoToMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetCreateCollectionMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetTrashMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetShowInExplorerMenuItem()
            };
        }

        /// <summary>
        /// This is the same sequence as the folder and smart filter lists.
        /// </summary>
        public override List<ICommonMenuItem> InitCalendarItems()
        {
            return new List<ICommonMenuItem>(){
                GetSetFlagMenuItem(),
                GetRatingMenuItem(), GetSelectColorMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetRotateMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetAdjustmentMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetExportMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetGoToMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetCreateCollectionMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetTrashMenuItem(),
                MenuItemsCollection.MenuItemsSeparator, GetShowInExplorerMenuItem()
            };
        }
    }
}
