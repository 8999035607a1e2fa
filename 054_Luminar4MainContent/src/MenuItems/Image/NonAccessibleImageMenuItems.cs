/*
 * Builds the reduced image context-menu lists exposed through INonAccessibleImageMenuItems,
 * covering the same five sources as the accessible variant but without rotate, adjustment or
 * export. Each list holds the flag, rating and color items, then go-to, then a tail that varies
 * per source. Not every list ends with trash or show-in-explorer, so each tail has to be read on
 * its own.
 */
using System.Collections.Generic;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.MenuItems;
using Common.MVVM.DataModels.Abstract;
using Luminar.DAM.Gallery.Interfaces;
using Luminar.DAM.Gallery.MenuItems.Image;

namespace Luminar4.MainContent.MenuItems.Image
{
    public class NonAccessibleImageMenuItems : ImageMenuItemsBase, INonAccessibleImageMenuItems
    {
        public NonAccessibleImageMenuItems(IEventMediatorContainer events)
            : base(events)
        { }

        /// <summary>
        /// The collection list ends at GetDeleteFromAlbumMenuItem and has neither trash nor
        /// show-in-explorer, unlike the accessible collection list.
        /// </summary>
        public override List<ICommonMenuItem> InitCollectionItems()
        {
            return new List<ICommonMenuItem>(){
                GetSetFlagMenuItem(),
                GetRatingMenuItem(), GetSelectColorMenuItem(),
                MenuItemsCollection.MenuItemsSeparator,
                GetGoToMenuItem(),
                MenuItemsCollection.MenuItemsSeparator,
                GetDeleteFromAlbumMenuItem()
            };
        }

        /// <summary>
        /// The folder list ends with trash and carries no show-in-explorer item.
        /// </summary>
        public override List<ICommonMenuItem> InitFolderItems()
        {
            return new List<ICommonMenuItem>(){
                GetSetFlagMenuItem(),
                GetRatingMenuItem(), GetSelectColorMenuItem(),
                MenuItemsCollection.MenuItemsSeparator,
                GetGoToMenuItem(),
                MenuItemsCollection.MenuItemsSeparator,
                GetCreateCollectionMenuItem(),
                MenuItemsCollection.MenuItemsSeparator,
                GetTrashMenuItem()
            };
        }

        /// <summary>
        /// Remove-from-single-image-edits and trash share one group with no separator between them,
        /// and show-in-explorer follows in its own group.
        /// </summary>
        public override List<ICommonMenuItem> InitRecentItems()
        {
            return new List<ICommonMenuItem>(){
                GetSetFlagMenuItem(),
                GetRatingMenuItem(), GetSelectColorMenuItem(),
                MenuItemsCollection.MenuItemsSeparator,
                GetGoToMenuItem(),
                MenuItemsCollection.MenuItemsSeparator,
                GetCreateCollectionMenuItem(),
                MenuItemsCollection.MenuItemsSeparator,
                GetRemoveFromSingleImageEditsMenuItem(),
                GetTrashMenuItem(),
                MenuItemsCollection.MenuItemsSeparator,
                GetShowInExplorerMenuItem()
            };
        }

        /// <summary>
        /// This list puts rating and color before flag, where every other list here puts flag
        /// first. Unlike the accessible smart-filter list, it also includes
        /// GetRemoveFromSingleImageEditsMenuItem.
        /// </summary>
        public override List<ICommonMenuItem> InitSmartFilterItems()
        {
            return new List<ICommonMenuItem>(){
                GetRatingMenuItem(), GetSelectColorMenuItem(), GetSetFlagMenuItem(),
                MenuItemsCollection.MenuItemsSeparator,
                GetGoToMenuItem(),
                MenuItemsCollection.MenuItemsSeparator,
                GetCreateCollectionMenuItem(),
                MenuItemsCollection.MenuItemsSeparator,
                GetRemoveFromSingleImageEditsMenuItem(),
                GetTrashMenuItem(),
                MenuItemsCollection.MenuItemsSeparator,
                GetShowInExplorerMenuItem()
            };
        }

        /// <summary>
        /// This is the same sequence as the folder list, ending with trash.
        /// </summary>
        public override List<ICommonMenuItem> InitCalendarItems()
        {
            return new List<ICommonMenuItem>(){
                GetSetFlagMenuItem(),
                GetRatingMenuItem(), GetSelectColorMenuItem(),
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
