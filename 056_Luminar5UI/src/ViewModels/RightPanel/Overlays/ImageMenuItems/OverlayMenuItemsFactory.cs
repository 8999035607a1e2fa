/*
 * Creates overlay menu items that share one navigator and one SelectedMenuItemStorage. Because the
 * storage is made in the constructor, selection is exclusive only among items from the same
 * factory instance. Every call returns a new item.
 */
using Common.Core.Interfaces.Textures;
using Luminar4.Filters.Models.Filters;
using Luminar5.Core.Overlays.Menu;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.ImageMenuItems
{
    internal class OverlayMenuItemsFactory : IOverlayMenuItemsFactory
    {
        private readonly ILayersTabNavigator _overlaysNavigator;
        private readonly SelectedMenuItemStorage _selectedMenuItemStorage;

        public OverlayMenuItemsFactory(ILayersTabNavigator overlaysNavigator)
        {
            _overlaysNavigator = overlaysNavigator;
            _selectedMenuItemStorage = new SelectedMenuItemStorage();
        }

        public IOverlayMenuItem CreateMenuItem(OverlayFilterModel filter, ITextureFrame frame)
        {
            return new OverlayMenuItem(_overlaysNavigator, _selectedMenuItemStorage, filter, frame);
        }
    }
}
