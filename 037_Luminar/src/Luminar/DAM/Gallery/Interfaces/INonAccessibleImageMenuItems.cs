/*
 * Menu item lists with one Init and one Get method each for collection, folder, smart filter and
 * calendar, plus Init for recent and Get for opened images. SetCurrentImageModel takes an image
 * model. It has the same members as IAccessibleImageMenuItems.
 */
using System.Collections.Generic;
using Common.Infrastructure.MenuItems;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Gallery.Interfaces
{
    public interface INonAccessibleImageMenuItems
    {
        List<ICommonMenuItem> InitCollectionItems();
        List<ICommonMenuItem> InitFolderItems();
        List<ICommonMenuItem> InitRecentItems();
        List<ICommonMenuItem> InitSmartFilterItems();
        List<ICommonMenuItem> InitCalendarItems();
        List<ICommonMenuItem> GetCollectionMenuItems();
        List<ICommonMenuItem> GetFolderMenuItems();
        List<ICommonMenuItem> GetSmartFilterMenuItems();
        List<ICommonMenuItem> GetOpenedImagesMenuItems();
        List<ICommonMenuItem> GetCalendarMenuItems();
        void SetCurrentImageModel(IDAMImageModel imageModel);
    }
}
