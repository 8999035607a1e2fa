/*
 * Picks which image context menu to show and builds the menus for trash and lost edits. A caller
 * first passes the current image through SetCurrentImageModel, which also hands it to both
 * injected menu sets. Each view getter then checks at call time whether that image exists and
 * takes its list from the accessible or the non-accessible set. The trash and lost-edits menus do
 * not depend on the image; they are built from commands of a private ImageMenuCommandsProvider and
 * cached after first use.
 */
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.MenuItems;
using Common.Infrastructure.Extensions;
using Common.MVVM.DataModels;
using Common.MVVM.DataModels.Abstract;
using Common.Localizer.Helpers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Gallery.Interfaces;
using Luminar.DAM.Gallery.MenuItems.Image.Providers;
using System.Collections.Generic;

namespace Luminar.DAM.Gallery.MenuItems.Providers
{
    public class ImageMenuItemsProvider : IImageMenuItemsProvider
    {
        /// <summary>
        /// Built here from the event mediator container rather than injected, so its commands are
        /// tied to this provider instance.
        /// </summary>
        private readonly ImageMenuCommandsProvider _commandsProvider;
        private readonly IAccessibleImageMenuItems _accessibleImageMenuCollection;
        private readonly INonAccessibleImageMenuItems _nonAccessibleImageMenuCollection;
        /// <summary>
        /// Stays unset until SetCurrentImageModel is called, and every view getter reads it, so
        /// that call must come first.
        /// </summary>
        private IDAMImageModel _damImageModel;
        /// <summary>
        /// Lazily filled cache; once built, the same list instance is returned to every caller.
        /// </summary>
        private List<ICommonMenuItem> _trashMenuItems;
        private List<ICommonMenuItem> _lostEditsMenuItems;

        /// <summary>
        /// Only the two menu sets pass through OrThrowIfNull here; the mediator container goes
        /// straight to the commands provider.
        /// </summary>
        public ImageMenuItemsProvider(IAccessibleImageMenuItems accessibleImageMenuItems, INonAccessibleImageMenuItems nonAccessibleImageMenuItems, IEventMediatorContainer eventMediatorContainer)
        {
            _accessibleImageMenuCollection = accessibleImageMenuItems.OrThrowIfNull(nameof(accessibleImageMenuItems));
            _nonAccessibleImageMenuCollection = nonAccessibleImageMenuItems.OrThrowIfNull(nameof(nonAccessibleImageMenuItems));
            _commandsProvider = new ImageMenuCommandsProvider(eventMediatorContainer);
        }

        public List<ICommonMenuItem> GetCollectionMenuItems()
        {
            // The check runs again on every call, so if the image's existence changes between
            // calls, the menu switches between the full and the reduced set.
            return _damImageModel.GetIsImageExist() ? _accessibleImageMenuCollection.GetCollectionMenuItems() : _nonAccessibleImageMenuCollection.GetCollectionMenuItems();
        }
        
        public List<ICommonMenuItem> GetFolderMenuItems()
        {
            return _damImageModel.GetIsImageExist() ? _accessibleImageMenuCollection.GetFolderMenuItems() : _nonAccessibleImageMenuCollection.GetFolderMenuItems();
        }
        
        public List<ICommonMenuItem> GetSmartFilterMenuItems()
        {
            return _damImageModel.GetIsImageExist() ? _accessibleImageMenuCollection.GetSmartFilterMenuItems() : _nonAccessibleImageMenuCollection.GetSmartFilterMenuItems();
        }
        
        public List<ICommonMenuItem> GetOpenedImagesMenuItems()
        {
            return _damImageModel.GetIsImageExist() ? _accessibleImageMenuCollection.GetOpenedImagesMenuItems() : _nonAccessibleImageMenuCollection.GetOpenedImagesMenuItems();
        }
        
        public List<ICommonMenuItem> GetCalendarMenuItems()
        {
            return _damImageModel.GetIsImageExist() ? _accessibleImageMenuCollection.GetCalendarMenuItems() : _nonAccessibleImageMenuCollection.GetCalendarMenuItems();
        }

        /// <summary>
        /// Built on first call and reused after that. Because the labels are translated only when
        /// the list is built, a later language change does not reach this cached menu.
        /// </summary>
        public List<ICommonMenuItem> GetTrashMenuItems()
        {
            return _trashMenuItems ?? (_trashMenuItems = new List<ICommonMenuItem>
                   {
                       GetRecoverFromTrashMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetDeleteFromTrashMenuItem()
                    });
        }

        /// <summary>
        /// Cached in the same way as the trash menu, with the same one-time translation of its
        /// labels.
        /// </summary>
        public List<ICommonMenuItem> GetLostEditsMenuItems()
        {
            return _lostEditsMenuItems ?? (_lostEditsMenuItems = new List<ICommonMenuItem>
                   {
                       GetLocateImageMenuItem(),
                       MenuItemsCollection.MenuItemsSeparator,
                       GetDeleteImagesFromLostEditsMenuItem()
                   });
        }

        /// <summary>
        /// Both menu sets receive the model before it is stored here, so every object involved
        /// refers to the same image before the next getter call picks between them.
        /// </summary>
        public void SetCurrentImageModel( IDAMImageModel imageModel )
        {
            _accessibleImageMenuCollection.SetCurrentImageModel( imageModel );
            _nonAccessibleImageMenuCollection.SetCurrentImageModel( imageModel );
            _damImageModel = imageModel;
        }

        /// <summary>
        /// Each of these factories creates a new item with a translated label and one command from
        /// the commands provider; they are called only while the cached lists are being built.
        /// </summary>
        protected ICommonMenuItem GetRecoverFromTrashMenuItem()
        {
            return new MenuSelectableItem( "Put Back".Translate(), _commandsProvider.RecoverFromTrashCommand );
        }

        protected ICommonMenuItem GetDeleteFromTrashMenuItem()
        {
            return new MenuSelectableItem( "Delete Forever".Translate(), _commandsProvider.DeleteFromTrashCommand );
        }

        protected ICommonMenuItem GetLocateImageMenuItem()
        {
            return new MenuSelectableItem( "Locate Folder".Translate(), _commandsProvider.LocateImageWithFolderCommand );
        }

        protected ICommonMenuItem GetDeleteImagesFromLostEditsMenuItem()
        {
            return new MenuSelectableItem( "Delete".Translate(), _commandsProvider.DeleteFromLostEditsCommand );
        }
    }
}
