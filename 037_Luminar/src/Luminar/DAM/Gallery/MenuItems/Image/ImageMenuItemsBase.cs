/*
 * Builds the right-click menus for images in each gallery section, keeps them cached, and keeps
 * the check marks on the flag, colour and rating submenus in step with one current image. Derived
 * classes put each section's list together from the protected Get…MenuItem factories, and the
 * public getters build each list once on first request. The flag, colour, rating and rotate
 * submenus are built once and shared, so a single update of their children's IsChecked reaches
 * every section that shows them. The check marks are refreshed when SetCurrentImageModel stores a
 * model, and again when the ImagesChanged event lists that same model. Dispose ends the event
 * subscription, and the finalizer also calls it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.MenuItems;
using Common.Localizer.Helpers;
using Common.MVVM.DataModels;
using Common.MVVM.DataModels.Abstract;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Gallery.MenuItems.Image.Providers;
using Luminar.DAM.Infrastructure.Enums;
using CommonTypesExtensions = Common.Infrastructure.Extensions.CommonTypesExtensions;
using EnumExtensions = Common.Infrastructure.Common.Extensions.EnumExtensions;

namespace Luminar.DAM.Gallery.MenuItems.Image
{
    /// <summary>
    /// Derived classes implement the five Init… methods; this base supplies the lazy getters, the
    /// item factories, the commands and the check-mark logic.
    /// </summary>
    public abstract class ImageMenuItemsBase : MenuItemsCollection, IDisposable
    {
        /// <summary>
        /// Marked volatile because Dispose can also run from the finalizer thread; it makes a
        /// second Dispose call return early.
        /// </summary>
        private volatile bool _disposed;

        /// <summary>
        /// Set once in the private constructor. Every item's command comes from here, so every menu
        /// built by one instance shares the same command objects.
        /// </summary>
        private readonly ImageMenuCommandsProvider _commandsProvider;
        /// <summary>
        /// Each section list stays null until its getter first calls the matching Init… method, and
        /// is then reused.
        /// </summary>
        protected List<ICommonMenuItem> _collectionItems;
        protected List<ICommonMenuItem> _folderItems;
        protected List<ICommonMenuItem> _recentEditsItems;
        protected List<ICommonMenuItem> _smartFilterItems;
        protected List<ICommonMenuItem> _calendarItems;

        /// <summary>
        /// The image whose flag, colour and rating the shared submenus show as checked. It is null
        /// until SetCurrentImageModel is called.
        /// </summary>
        private IDAMImageModel _damImageModel;

        protected ImageMenuCommandsProvider CommandsProvider => _commandsProvider;

        /// <summary>
        /// The submenus that are built once and shared between sections, which is why their checked
        /// state can be updated in place. The Go to field only holds the menu from the latest
        /// GetGoToMenuItem call.
        /// </summary>
        private ICommonMenuItem _ratingMenuItem;
        private ICommonMenuItem _selectColorMenuItem;
        private ICommonMenuItem _setFlagMenuItem;
        private ICommonMenuItem _rotateMenuItem;
        private ICommonMenuItem _goToMenuItem;

        /// <summary>
        /// Only the flag subscription is assigned, in the constructor. It carries the single
        /// ImagesChanged handler, and Dispose still checks all three with null-conditional calls.
        /// </summary>
        private IEventSubscription _flagUpdatedSubscription;
        private IEventSubscription _ratingUpdatedSubscription;
        private IEventSubscription _colorUpdatedSubscription;

        /// <summary>
        /// Init menu item for collection module
        /// </summary>
        public abstract List<ICommonMenuItem> InitCollectionItems();

        /// <summary>
        /// Init menu item for folder module
        /// </summary>
        public abstract List<ICommonMenuItem> InitFolderItems();

        /// <summary>
        /// Init menu item for recent opened images module
        /// </summary>
        public abstract List<ICommonMenuItem> InitRecentItems();

        /// <summary>
        /// Init menu item for smart filter section module
        /// </summary>
        public abstract List<ICommonMenuItem> InitSmartFilterItems();

        /// <summary>
        /// Init menu item for calendar section module
        /// </summary>
        public abstract List<ICommonMenuItem> InitCalendarItems();

        /// <summary>
        /// Constructor
        /// </summary>
        public ImageMenuItemsBase(IEventMediatorContainer events)
            : this(events, new ImageMenuCommandsProvider(events))
        {
        }

        /// <summary>
        /// The menus of the gallery: their commands can also publish the selected images as a web page.
        /// </summary>
        public ImageMenuItemsBase(IEventMediatorContainer events, IDispatcher dispatcher, MainContainer container, IWebPagesManager webPagesManager, GalleryManager galleryManager)
            : this(events, new ImageMenuCommandsProvider(events, webPagesManager, galleryManager))
        {
        }

        /// <summary>
        /// Both public constructors end here, each with its own provider. The provider is stored
        /// before the subscription, so OnImagesChanged never meets a null provider.
        /// </summary>
        private ImageMenuItemsBase(IEventMediatorContainer events, ImageMenuCommandsProvider commandsProvider)
        {
            _commandsProvider = commandsProvider;
            // events passes through OrThrowIfNull before its ImageModelEventsGroup is read.
            var imageModelEventsGroup = events.OrThrowIfNull(nameof(events)).GetEvents<ImageModelEventsGroup>();
            // The catalogue tells of flag, rating and colour changes as one ImagesChanged event.
            _flagUpdatedSubscription = imageModelEventsGroup.ImagesChanged.Subscribe(OnImagesChanged);
        }

        /// <summary>
        /// Returns <see cref="MenuItemsCollection"/> for collection module
        /// </summary>
        public List<ICommonMenuItem> GetCollectionMenuItems()
        {
            // If InitCollectionItems returns null, the field stays null and the next call runs
            // Init again. Otherwise every call returns the same list instance.
            _collectionItems = _collectionItems ?? InitCollectionItems();

            return _collectionItems;
        }

        /// <summary>
        /// Returns <see cref="MenuItemsCollection"/> for folder module
        /// </summary>
        public List<ICommonMenuItem> GetFolderMenuItems()
        {
            // Same lazy rule as the collection list: Init runs once, unless it returns null.
            _folderItems = _folderItems ?? InitFolderItems();

            return _folderItems;
        }

        /// <summary>
        /// Returns <see cref="MenuItemsCollection"/> for smart filter module
        /// </summary>
        public List<ICommonMenuItem> GetSmartFilterMenuItems()
        {
            // Same lazy rule: the smart filter list is built on first request and then reused.
            _smartFilterItems = _smartFilterItems ?? InitSmartFilterItems();

            return _smartFilterItems;
        }

        /// <summary>
        /// Returns <see cref="MenuItemsCollection"/> for recent edits module
        /// </summary>
        public List<ICommonMenuItem> GetOpenedImagesMenuItems()
        {
            // Backs the recent edits section. The getter's name and the Init method's name differ,
            // but both use this one field.
            _recentEditsItems = _recentEditsItems ?? InitRecentItems();

            return _recentEditsItems;
        }

        /// <summary>
        /// Returns <see cref="MenuItemsCollection"/> for calendar module
        /// </summary>
        public List<ICommonMenuItem> GetCalendarMenuItems()
        {
            // Same lazy rule as the other section lists.
            _calendarItems = _calendarItems ?? InitCalendarItems();
            return _calendarItems;
        }

        /// <summary>
        /// Update menu item installing model
        /// </summary>
        public void SetCurrentImageModel(IDAMImageModel imageModel)
        {
            // The model is stored before the update because UpdateMenuItems reads the field.
            // Passing null clears it, and then the current check marks are left as they are.
            _damImageModel = imageModel;

            UpdateMenuItems();
        }

        /// <summary>
        /// Built anew on each call, so each section gets its own item, but all of them share the
        /// provider's export command.
        /// </summary>
        protected ICommonMenuItem GetExportMenuItem()
        {
            return new MenuSelectableItem(

                 caption: TranslatorExtension.Translate("Export..."),
                 command: _commandsProvider.ExportImageCommand,
                 inputGestureText: "Shift+Ctrl+E");
        }

        /// <summary>
        /// Return MenuItem for adjust menu in collection and folder modules
        /// </summary>
        protected ICommonMenuItem GetAdjustmentMenuItem()
        {
            // A new submenu on each call: sync, then copy and paste, then revert, with separators
            // between the groups. Only the commands are shared.
            return new MenuSelectableItem(caption: TranslatorExtension.Translate("Adjustments"))
            {
                Children = new List<ICommonMenuItem>
                {
                    new MenuSelectableItem(
                        caption: TranslatorExtension.Translate("Sync Adjustments"),
                        command: _commandsProvider.SyncAdjustmentCommand,
                        inputGestureText: "Ctrl+Shift+S"
                    ),

                    MenuItemsSeparator,

                    new MenuSelectableItem(
                        caption: TranslatorExtension.Translate("Copy Adjustments"),
                        command: _commandsProvider.CopyAdjustmentCommand,
                        inputGestureText: "Ctrl+C"
                    ),

                    new MenuSelectableItem(
                        caption: TranslatorExtension.Translate("Paste Adjustments"),
                        command: _commandsProvider.PasteAdjustmentCommand,
                        inputGestureText: "Ctrl+V"
                    ),

                    MenuItemsSeparator,

                    new MenuSelectableItem(
                        caption: TranslatorExtension.Translate("Revert to Original"),
                        command: _commandsProvider.ResetAdjustmentCommand,
                        inputGestureText: "Ctrl+Shift+R"
                    )
                }
            };
        }

        /// <summary>
        /// Getting single instance MenuItem for rating image in collection as smart filter modules
        /// </summary>
        protected ICommonMenuItem GetRatingMenuItem()
        {
            // Cached: the first call builds the submenu and later calls return that same object,
            // so one IsChecked update shows in every section.
            if (_ratingMenuItem != null)
            {
                return _ratingMenuItem;
            }

            // Children carry the values 0 to 5 as item data. SetMenuItemsIsChecked compares those
            // values with the model's Rating, so a rating of 0 checks the Unrated entry.
            _ratingMenuItem = new MenuSelectableItem(
                caption: TranslatorExtension.Translate("Set Rating"))
            {
                Children = new List<ICommonMenuItem>
                {
                    CreateRatingMenuItem(0, TranslatorExtension.Translate("Unrated")),
                    MenuItemsSeparator,
                    CreateRatingMenuItem(1, TranslatorExtension.Translate("1 star")),
                    CreateRatingMenuItem(2, TranslatorExtension.Translate("2 star")),
                    CreateRatingMenuItem(3, TranslatorExtension.Translate("3 star")),
                    CreateRatingMenuItem(4, TranslatorExtension.Translate("4 star")),
                    CreateRatingMenuItem(5, TranslatorExtension.Translate("5 star"))
                }
            };


            return _ratingMenuItem;
        }

        /// <summary>
        /// The shared rating submenu under the name the gallery menus call.
        /// </summary>
        protected ICommonMenuItem GetSetRatingMenuItem() => GetRatingMenuItem();

        /// <summary>
        /// Not cached. Its two children have no item data and take no part in check-mark updates.
        /// </summary>
        protected ICommonMenuItem GetFlipMenuItem()
        {
            return new MenuSelectableItem(caption: TranslatorExtension.Translate("Flip"))
            {
                Children = new List<ICommonMenuItem>
                {
                    new MenuSelectableItem(
                        caption: TranslatorExtension.Translate("Flip Horizontal"),
                        command: _commandsProvider.FlipHorizontalCommand),

                    new MenuSelectableItem(
                        caption: TranslatorExtension.Translate("Flip Vertical"),
                        command: _commandsProvider.FlipVerticalCommand)
                }
            };
        }

        /// <summary>
        /// A plain action item, created fresh on each call.
        /// </summary>
        protected ICommonMenuItem GetVirtualCopyMenuItem()
        {
            return new MenuSelectableItem(
                caption: TranslatorExtension.Translate("Create Virtual Copy"),
                command: _commandsProvider.CreateVirtualCopyCommand);
        }

        /// <summary>
        /// The command comes from the provider. Only the public constructor with the web pages
        /// manager passes that manager and the gallery manager to it.
        /// </summary>
        protected ICommonMenuItem GetPublishToWebPageMenuItem()
        {
            return new MenuSelectableItem(
                caption: TranslatorExtension.Translate("Publish to Web Page"),
                command: _commandsProvider.PublishToWebPageCommand);
        }

        /// <summary>
        /// No command opens an image in the other app, so the item carries none.
        /// </summary>
        protected ICommonMenuItem GetEditInApertyMenuItem()
        {
            return new MenuSelectableItem(caption: TranslatorExtension.Translate("Edit in Aperty"));
        }

        /// <summary>
        /// Getting single instance MenuItem for select image color in collection and smart filter modules
        /// </summary>
        protected ICommonMenuItem GetSelectColorMenuItem()
        {
            if (_selectColorMenuItem != null)
            {
                return _selectColorMenuItem;
            }

            // Cached like the rating submenu. Each child's item data is its ImageColorType, and
            // its caption is the translated description of that enum value.
            _selectColorMenuItem = new MenuSelectableItem(
                caption: TranslatorExtension.Translate("Set Color Label"))
            {
                Children = new List<ICommonMenuItem>
                {
                    CreateColorsContextMenuItem(ImageColorType.Uncolored, ""),
                    MenuItemsSeparator,
                    CreateColorsContextMenuItem(ImageColorType.Red, "6"),
                    CreateColorsContextMenuItem(ImageColorType.Yellow, "7"),
                    CreateColorsContextMenuItem(ImageColorType.Green, "8"),
                    CreateColorsContextMenuItem(ImageColorType.Blue, "9"),
                    CreateColorsContextMenuItem(ImageColorType.Purple, "")
                }
            };

            return _selectColorMenuItem;
        }

        /// <summary>
        /// Getting single instance MenuItem for flag image in collection and smart filter modules
        /// </summary>
        protected ICommonMenuItem GetSetFlagMenuItem()
        {
            if (_setFlagMenuItem != null)
            {
                return _setFlagMenuItem;
            }

            // The parent is assigned to the field before its children are built.
            // CreateSetFlagMenuItem reads _damImageModel.ImageFlag for each child's first check
            // mark.
            _setFlagMenuItem = new MenuSelectableItem(
                caption: TranslatorExtension.Translate("Set Flag"));
                // Flagged, Rejected and Unmarked show P, X and U. Their item data is the
                // ImageFlagType value.
                _setFlagMenuItem.Children = new List<ICommonMenuItem>
                    {
                        CreateSetFlagMenuItem(ImageFlagType.Flagged, "P"),
                        CreateSetFlagMenuItem(ImageFlagType.Rejected, "X"),
                        CreateSetFlagMenuItem(ImageFlagType.Unmarked, "U")
                    };

            return _setFlagMenuItem;
        }

        /// <summary>
        /// Getting single instance MenuItem for rotate image in collection and smart filter modules
        /// </summary>
        protected ICommonMenuItem GetRotateMenuItem()
        {
            if (_rotateMenuItem != null)
            {
                return _rotateMenuItem;
            }

            // Cached like the other shared submenus. Its items carry only commands and are never
            // checked.
            _rotateMenuItem = new MenuSelectableItem(
                caption: TranslatorExtension.Translate("Rotate"))
            {
                Children = new List<ICommonMenuItem>
                {
                    new MenuSelectableItem(
                        caption: TranslatorExtension.Translate("Rotate Left"),
                        command: _commandsProvider.RotateLeftCommand,
                        inputGestureText: "Ctrl + ["
                    ),

                    new MenuSelectableItem(
                        caption: TranslatorExtension.Translate("Rotate Right"),
                        command: _commandsProvider.RotateRightCommand,
                        inputGestureText: "Ctrl + ]"
                    )
                }
            };

            return _rotateMenuItem;
        }

        /// <summary>
        /// Returns MenuItem for create collection in Modules where it is required
        /// </summary>
        protected ICommonMenuItem GetCreateCollectionMenuItem()
        {
            return new MenuSelectableItem(
                caption: TranslatorExtension.Translate("Create Album"),
                command: _commandsProvider.CreateCollectionCommand);
        }

        /// <summary>
        /// Like the other single-action factories, this returns a new item on each call.
        /// </summary>
        protected ICommonMenuItem GetTrashMenuItem()
        {
            return new MenuSelectableItem(
                caption: TranslatorExtension.Translate("Move to Trash"),
                command: _commandsProvider.MoveToTrashCommand);
        }

        protected ICommonMenuItem GetRemoveFromOpenedImagesMenuItem()
        {
            return new MenuSelectableItem(
                caption: TranslatorExtension.Translate("Remove from Quick Edits"),
                command: _commandsProvider.RemoveFromOpenedImagesCommand);
        }

        /// <summary>
        /// Uses the same provider command as the Quick Edits item; only the caption differs.
        /// </summary>
        protected ICommonMenuItem GetRemoveFromSingleImageEditsMenuItem()
        {
            return new MenuSelectableItem(
                caption: TranslatorExtension.Translate("Remove from Single Image Edits"),
                command: _commandsProvider.RemoveFromOpenedImagesCommand);
        }

        protected ICommonMenuItem GetShowInExplorerMenuItem()
        {
            return new MenuSelectableItem(
                caption: TranslatorExtension.Translate("Show in Explorer"),
                command: _commandsProvider.ShowInExplorerCommand);
        }

        protected ICommonMenuItem GetDeleteFromAlbumMenuItem()
        {
            return new MenuSelectableItem(
                caption: TranslatorExtension.Translate("Remove from Album"),
                command: _commandsProvider.DeleteFromAlbumCommand);
        }

        /// <summary>
        /// Unlike the cached submenus, this builds a new parent and children on each call and
        /// overwrites _goToMenuItem. The field therefore points to the most recent copy.
        /// </summary>
        protected ICommonMenuItem GetGoToMenuItem()
        {
            _goToMenuItem = new MenuSelectableItem(caption: TranslatorExtension.Translate("Go to"));
            var childrenItems = new List<ICommonMenuItem>();

            childrenItems.Add(new MenuSelectableItem(
                caption: TranslatorExtension.Translate("Images from the Same Date"),
                command: _commandsProvider.GoToDayNodeCommand));

            childrenItems.Add(new MenuSelectableItem(
                caption: TranslatorExtension.Translate("Folder in Library"),
                command: _commandsProvider.GoToFolderCommand));

            _goToMenuItem.Children = childrenItems;
            return _goToMenuItem;
        }

        private void UpdateMenuItems()
        {
            // With a model set, the cached getters build any shared submenu that does not exist
            // yet. The factories then read the non-null model for the first check marks.
            if (_damImageModel != null)
            {
                // The null-conditional calls never trigger here, because each getter returns a
                // built item. Each call sets exactly the children whose data equals the model's
                // value.
                SetMenuItemsIsChecked(GetSetFlagMenuItem()?.Children, _damImageModel.ImageFlag);
                SetMenuItemsIsChecked(GetSelectColorMenuItem()?.Children, _damImageModel.ColorType);
                SetMenuItemsIsChecked(GetRatingMenuItem()?.Children, _damImageModel.Rating);
            }
        }

        private void OnImagesChanged(IReadOnlyCollection<IDAMImageModel> images)
        {
            // Takes a local copy, so the null check and the Contains test see the same model even
            // if SetCurrentImageModel runs in between.
            var model = _damImageModel;
            // Contains uses the default equality of IDAMImageModel. When the event lists other
            // images, or when no model is set, the submenus are left alone.
            if (model == null || !images.Contains(model))
                return;

            // These handlers read the fields directly with ?., so a submenu not yet built stays
            // unbuilt here. It picks up the state when it is first built.
            OnFlagUpdated(model.ImageFlag);
            OnColorUpdated(model.ColorType);
            OnRatingUpdated(model.Rating);
        }

        private void OnFlagUpdated(ImageFlagType imageFlag)
        {
            // When the flag submenu has not been built yet, nothing happens.
            SetMenuItemsIsChecked(_setFlagMenuItem?.Children, imageFlag);
        }

        private void OnColorUpdated(ImageColorType imageColor)
        {
            SetMenuItemsIsChecked(_selectColorMenuItem?.Children, imageColor);
        }

        private void OnRatingUpdated(int rating)
        {
            SetMenuItemsIsChecked(_ratingMenuItem?.Children, rating);
        }

        private ICommonMenuItem CreateRatingMenuItem(int rating, string name)
        {
            // The rating value becomes the item data and the shortcut text: 3 gives "3", and 0
            // gives "0" for Unrated.
            var item = new MenuSelectableItem(rating, name: name, command: _commandsProvider.SetRatingContextMenuCommand)
            {
                InputGestureText = rating.ToString()
            };

            return item;
        }

        private ICommonMenuItem CreateColorsContextMenuItem(ImageColorType colorType, string inputGestureText = "")
        {
            var item = new MenuSelectableItem(
                    colorType, 
                    name: TranslatorExtension.Translate(EnumExtensions.GetDescription(colorType)), 
                    command: _commandsProvider.SelectColorContextMenuCommand)
            {
                // The first check mark comes from the current model. After that,
                // SetMenuItemsIsChecked keeps it up to date.
                InputGestureText = inputGestureText,
                IsChecked = colorType == _damImageModel.ColorType
            };

            return item;
        }

        private ICommonMenuItem CreateSetFlagMenuItem(ImageFlagType imageFlagType, string inputGestureText)
        {
            var item = new MenuSelectableItem(
                imageFlagType, 
                name: TranslatorExtension.Translate(imageFlagType.ToString()), 
                command: _commandsProvider.SetFlagContextMenuClickCommand)
            {
                // Same first-state rule as the colour items: the flag that matches the current
                // model starts checked.
                InputGestureText = inputGestureText,
                IsChecked = imageFlagType == _damImageModel.ImageFlag
            };

            return item;
        }


        /// <summary>
        /// Goes through every child, separators included, and assigns IsChecked on each one. This
        /// keeps a single checked entry whenever the values are distinct.
        /// </summary>
        private void SetMenuItemsIsChecked<T>(ICollection<ICommonMenuItem> items, T itemData)
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    // An item without data counts as unchecked. For example, with rating 4, the
                    // item holding 4 becomes true and those holding 0, 1, 2, 3 and 5 become false.
                    var isChecked = item.ItemData?.Equals(itemData) ?? false;
                    item.IsChecked = isChecked;
                }
            }
        }

        /// <summary>
        /// A fallback for an instance that was never disposed: it ends the subscriptions through
        /// the same path as Dispose.
        /// </summary>
        ~ImageMenuItemsBase()
        {
            Dispose();
        }

        public void Dispose()
        {
            // Repeated calls, explicit or from the finalizer, return here without disposing
            // anything twice.
            if (_disposed)
            {
                return;
            }

            // Ending the subscription stops OnImagesChanged from being called, so the cached
            // submenus are no longer touched by events.
            _flagUpdatedSubscription?.Dispose();
            _ratingUpdatedSubscription?.Dispose();
            _colorUpdatedSubscription?.Dispose();

            // The flag is set only after the subscriptions are ended. SuppressFinalize then keeps
            // the finalizer from running after an explicit Dispose.
            _disposed = true;
            GC.SuppressFinalize(this);
        }
    }
}
