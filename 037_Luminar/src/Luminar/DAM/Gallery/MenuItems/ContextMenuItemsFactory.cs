/*
 * Picks the context menu items for the gallery's selected image from a provider, based on the
 * current catalog node. GetContextMenuItems reads the node from the main container and the image
 * from the gallery manager, and hands the image to the provider. The private switch then chooses
 * which provider list to return, by node type and, for smart filters, by filter type.
 */
using System.Collections.Generic;

using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Managers;
using Common.Infrastructure.MenuItems;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Gallery.Helpers;
using Luminar.DAM.Gallery.Interfaces;
using Luminar.DAM.Gallery.VIewModels;
using Luminar.DAM.Core.Models;
using Common.Infrastructure.Extensions;

namespace Luminar.DAM.Gallery.MenuItems
{
    /// <summary>
    /// Builds the right-click menu for the selected image, choosing items by the kind of the
    /// current catalog node (of the catalogue open when the menu is asked for).
    /// </summary>
    public class ContextMenuItemsFactory : IContextMenuItemsFactory
    {
        #region Private fields

        private readonly MainContainer _mainContainer;
        private readonly GalleryManager _galleryManager;
        private readonly IImageMenuItemsProvider _menuProvider;

        #endregion Private fields

        #region Constructor

        public ContextMenuItemsFactory(MainContainer mainContainer, GalleryManager galleryManager, IImageMenuItemsProvider menuProvider)
        {
            _mainContainer = mainContainer.OrThrowIfNull(nameof(mainContainer));
            _galleryManager = galleryManager.OrThrowIfNull(nameof(galleryManager));
            _menuProvider = menuProvider.OrThrowIfNull(nameof(menuProvider));
        }

        #endregion Constructor
        
        #region Public methods

        public List<ICommonMenuItem> GetContextMenuItems()
        {
            // Any link in this chain may be null, for example when no catalog is open; a null node
            // then yields an empty menu.
            var node = _mainContainer.Current?.NodeManager?.CurrentNode;

            var result = new List<ICommonMenuItem>();

            var imageModel = _galleryManager.CurrentSelectedModel;
            // With no selected image or no node, the empty list is returned rather than null, so
            // callers can enumerate it directly.
            if (imageModel != null && node != null)
            {
                // The provider's Get...MenuItems calls take no image argument, so the image must
                // be set on it before any list is requested.
                _menuProvider.SetCurrentImageModel(imageModel);
                result = GetImageMenuItemsForNode(node);
            }

            return result;
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Maps a node to one provider list; the patterns are tested top to bottom and the first
        /// match wins. Any node type not listed here falls to the default case and gets the folder
        /// items.
        /// </summary>
        private List<ICommonMenuItem> GetImageMenuItemsForNode(CatalogNodeModel catalogNodeModel)
        {
            List<ICommonMenuItem> items;
            switch (catalogNodeModel)
            {
                case FolderNodeModel _:
                    items = _menuProvider.GetFolderMenuItems();
                    break;
                case CollectionNodeModel _:
                    items = _menuProvider.GetCollectionMenuItems();
                    break;
                case CalendarNodeModel _:
                    items = _menuProvider.GetCalendarMenuItems();
                    break;
                case SmartFilterNodeModel smartFilterItem:
                {
                    // Only Trash, OpenedImages and LostEdits have their own lists; every other
                    // smart filter type shares the generic smart filter items.
                    switch (smartFilterItem.SmartFilterType)
                    {
                        case DefaultSmartFiltersEnum.Trash:
                            items = _menuProvider.GetTrashMenuItems();
                            break;
                        case DefaultSmartFiltersEnum.OpenedImages:
                            items = _menuProvider.GetOpenedImagesMenuItems();
                            break;
                        case DefaultSmartFiltersEnum.LostEdits:
                            items = _menuProvider.GetLostEditsMenuItems();
                            break;
                        default:
                            items = _menuProvider.GetSmartFilterMenuItems();
                            break;
                    }

                    break;
                }
                default:
                    items = _menuProvider.GetFolderMenuItems();
                    break;
            }

            return items;
        }

        #endregion Private methods
    }
}
