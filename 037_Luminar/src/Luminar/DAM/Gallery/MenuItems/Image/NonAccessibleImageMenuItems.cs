/*
 * Builds a reduced image context menu for each gallery section, offering only flagging, rating,
 * navigation and collection actions. Each Init method returns a new list that starts with flag,
 * rating and go-to, separated into groups, and ends with the section's collection action. Recents
 * also adds removal from single image edits at the end. The item factories come from the base
 * class.
 */
using System.Collections.Generic;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.UI.DataModels.Abstract;
using Common.Infrastructure.MenuItems;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Gallery.Interfaces;
using Luminar.DAM.Gallery.MenuItems.Image;

namespace Luminar.DAM.Gallery.MenuItems.Image
{
    public class NonAccessibleImageMenuItems : ImageMenuItemsBase, INonAccessibleImageMenuItems
    {
        /// <summary>
        /// Keeps no state of its own; every dependency is handed to the base class.
        /// </summary>
        public NonAccessibleImageMenuItems(IEventMediatorContainer events, IDispatcher dispatcher, MainContainer container, IWebPagesManager webPagesManager, GalleryManager galleryManager)
            : base(events, dispatcher, container, webPagesManager, galleryManager)
        {
        }
        /// <summary>
        /// Collections end with delete-from-album, whereas the other sections end with
        /// create-collection.
        /// </summary>
        public override List<ICommonMenuItem> InitCollectionItems() => new()
        {
            GetSetFlagMenuItem(),
            GetSetRatingMenuItem(),
            MenuItemsSeparator,
            GetGoToMenuItem(),
            MenuItemsSeparator,
            GetDeleteFromAlbumMenuItem()
        };
        public override List<ICommonMenuItem> InitFolderItems() => new()
        {
            GetSetFlagMenuItem(),
            GetSetRatingMenuItem(),
            MenuItemsSeparator,
            GetGoToMenuItem(),
            MenuItemsSeparator,
            GetCreateCollectionMenuItem()
        };
        /// <summary>
        /// Only Recents has a third group after the collection action.
        /// </summary>
        public override List<ICommonMenuItem> InitRecentItems() => new()
        {
            GetSetFlagMenuItem(),
            GetSetRatingMenuItem(),
            MenuItemsSeparator,
            GetGoToMenuItem(),
            MenuItemsSeparator,
            GetCreateCollectionMenuItem(),
            MenuItemsSeparator,
            GetRemoveFromSingleImageEditsMenuItem()
        };
        /// <summary>
        /// The Folder, SmartFilter and Calendar lists are identical but built separately, so a
        /// change to one must be repeated in the others.
        /// </summary>
        public override List<ICommonMenuItem> InitSmartFilterItems() => new()
        {
            GetSetFlagMenuItem(),
            GetSetRatingMenuItem(),
            MenuItemsSeparator,
            GetGoToMenuItem(),
            MenuItemsSeparator,
            GetCreateCollectionMenuItem()
        };
        public override List<ICommonMenuItem> InitCalendarItems() => new()
        {
            GetSetFlagMenuItem(),
            GetSetRatingMenuItem(),
            MenuItemsSeparator,
            GetGoToMenuItem(),
            MenuItemsSeparator,
            GetCreateCollectionMenuItem()
        };
    }
}
