/*
 * Builds the full image context menu for each gallery section; each of the five Init methods calls
 * one builder with its own category. The builder starts with shared editing items and adds
 * publish-to-web and Aperty entries only when their conditions hold. It then adds the section's
 * own items and always ends with trash and show-in-explorer. The item factories and the separator
 * come from the base class, and separators split the menu into groups.
 */
using System.Collections.Generic;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics;
using Common.Localizer.Helpers;
using Common.UI.DataModels.Abstract;
using Common.Infrastructure.MenuItems;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Gallery.Interfaces;

namespace Luminar.DAM.Gallery.MenuItems.Image
{
    public class AccessibleImageMenuItems : ImageMenuItemsBase, IAccessibleImageMenuItems
    {
        private readonly IApplicationInfo _applicationInfo;
        private readonly IExtensionsManager _extensionsManager;
        private readonly ILicenseChecker _licenseChecker;
        private readonly NodeNavigator _nodeNavigator;
        public AccessibleImageMenuItems(IEventMediatorContainer events, IDispatcher dispatcher, IApplicationInfo applicationInfo, MainContainer container, IWebPagesManager webPagesManager, GalleryManager galleryManager, ILicenseChecker licenseChecker, IExtensionsManager extensionsManager)
            : base(events, dispatcher, container, webPagesManager, galleryManager)
        {
            _applicationInfo = applicationInfo;
            _extensionsManager = extensionsManager;
            _licenseChecker = licenseChecker;
            // Captured once at construction and null when there is no current node container; in
            // that case the publish item is never offered.
            _nodeNavigator = container.CurrentNodeContainer?.NodeNavigator;
        }
        public override List<ICommonMenuItem> InitCollectionItems() => BuildMenuForCategory(ImageMenuCategory.Collections);
        public override List<ICommonMenuItem> InitFolderItems() => BuildMenuForCategory(ImageMenuCategory.Folder);
        public override List<ICommonMenuItem> InitRecentItems() => BuildMenuForCategory(ImageMenuCategory.Recents);
        public override List<ICommonMenuItem> InitSmartFilterItems() => BuildMenuForCategory(ImageMenuCategory.SmartFilter);
        public override List<ICommonMenuItem> InitCalendarItems() => BuildMenuForCategory(ImageMenuCategory.Calendar);
        private List<ICommonMenuItem> BuildMenuForCategory(ImageMenuCategory menuCategory)
        {
            // Every category shares this head: flag and rating, rotate and flip, virtual copy, and
            // adjustments, with each group closed by a separator.
            var menuItems = new List<ICommonMenuItem>
            {
                GetSetFlagMenuItem(),
                GetSetRatingMenuItem(),
                MenuItemsSeparator,
                GetRotateMenuItem(),
                GetFlipMenuItem(),
                MenuItemsSeparator,
                GetVirtualCopyMenuItem(),
                MenuItemsSeparator,
                GetAdjustmentMenuItem(),
                MenuItemsSeparator
            };
            // Publishing needs web spaces or the ecosystem licence. It also needs a navigator
            // whose current node is not the mobile, trash, tutorial or lost-edits node.
            if (_extensionsManager.IsWebSpacesAvailable || _licenseChecker.GetIsEcosystemAvailable())
            {
                if (_nodeNavigator is not null &&
                    !_nodeNavigator.IsCurrentNodeLuminarMobile &&
                    !_nodeNavigator.IsCurrentNodeTrash &&
                    !_nodeNavigator.IsCurrentNodeTutorial &&
                    !_nodeNavigator.IsCurrentNodeLostEdits)
                {
                    menuItems.Add(GetPublishToWebPageMenuItem());
                    menuItems.Add(MenuItemsSeparator);
                }
            }
            menuItems.Add(GetExportMenuItem());
            menuItems.Add(MenuItemsSeparator);

            // The Aperty entry appears only when that application is installed and the running
            // version is not the Chinese one.
            if (ApplicationHelper.IsEvderiaAppInstalled("Aperty") && !_applicationInfo.IsChineseVersion)
            {
                menuItems.Add(GetEditInApertyMenuItem());
                menuItems.Add(MenuItemsSeparator);
            }
            menuItems.Add(GetGoToMenuItem());
            menuItems.Add(MenuItemsSeparator);
            // Collections get delete-from-album. Calendar, Folder and SmartFilter get
            // create-collection. Recents gets create-collection plus
            // remove-from-single-image-edits, with no separator after the latter, so it sits
            // directly above trash. A category not listed here adds nothing at this point.
            switch (menuCategory)
            {
                case ImageMenuCategory.Collections:
                    menuItems.Add(GetDeleteFromAlbumMenuItem());
                    menuItems.Add(MenuItemsSeparator);
                    break;
                case ImageMenuCategory.Calendar:
                case ImageMenuCategory.Folder:
                case ImageMenuCategory.SmartFilter:
                    menuItems.Add(GetCreateCollectionMenuItem());
                    menuItems.Add(MenuItemsSeparator);
                    break;
                case ImageMenuCategory.Recents:
                    menuItems.Add(GetCreateCollectionMenuItem());
                    menuItems.Add(MenuItemsSeparator);
                    menuItems.Add(GetRemoveFromSingleImageEditsMenuItem());
                    break;
            }
            menuItems.Add(GetTrashMenuItem());
            menuItems.Add(MenuItemsSeparator);
            // Show-in-explorer is always last and has no trailing separator.
            menuItems.Add(GetShowInExplorerMenuItem());
            return menuItems;
        }
    }
}
