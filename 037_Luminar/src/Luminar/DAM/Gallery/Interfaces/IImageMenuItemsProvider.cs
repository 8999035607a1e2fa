/*
 * Menu item lists with one getter each for calendar, collection, folder, lost edits, opened
 * images, smart filter and trash. SetCurrentImageModel takes an image model. Unlike the two
 * interfaces beside it, there are no Init methods.
 */
using System.Collections.Generic;
using Common.Infrastructure.MenuItems;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Gallery.Interfaces
{
    public interface IImageMenuItemsProvider
    {
        List<ICommonMenuItem> GetCalendarMenuItems();
        List<ICommonMenuItem> GetCollectionMenuItems();
        List<ICommonMenuItem> GetFolderMenuItems();
        List<ICommonMenuItem> GetLostEditsMenuItems();
        List<ICommonMenuItem> GetOpenedImagesMenuItems();
        List<ICommonMenuItem> GetSmartFilterMenuItems();
        List<ICommonMenuItem> GetTrashMenuItems();
        void SetCurrentImageModel(IDAMImageModel imageModel);
    }
}
