/*
 * Ties one overlay filter to its texture frame so that selecting either one selects both.
 * Selection changes coming from the filter also navigate to the overlay details or back. Selection
 * changes coming from the frame only bring the two in step. A SelectedMenuItemStorage shared by
 * items from one factory unselects the previously selected item whenever another becomes selected.
 */
using Common.Core.Interfaces.Textures;
using Luminar4.Filters.Models.Filters;
using Luminar5.Core.Overlays.Menu;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.ImageMenuItems
{
    public class OverlayMenuItem : IOverlayMenuItem
    {
        private readonly ILayersTabNavigator _overlaysNavigator;
        private readonly SelectedMenuItemStorage _selectedMenuItemStorage;

        public OverlayFilterModel Filter { get; }
        public ITextureFrame TextureFrame { get; }
        public string Name => Filter.Name;

        public bool IsSelected { get; private set; }

        internal OverlayMenuItem(ILayersTabNavigator overlaysNavigator,
            SelectedMenuItemStorage selectedMenuItemStorage,
            OverlayFilterModel filter,
            ITextureFrame textureFrame)
        {
            _overlaysNavigator = overlaysNavigator;
            _selectedMenuItemStorage = selectedMenuItemStorage;
            Filter = filter;
            TextureFrame = textureFrame;

            // These subscriptions keep this item reachable from the filter and the frame until
            // Dispose removes them.
            filter.SelectionChanged += OnFilterSelectionChanged;
            textureFrame.SelectionChanged += OnTextureSelectionChanged;
        }

        public void SetHighlighted(bool isHighlighted)
        {
            TextureFrame.SetHighlighted(isHighlighted);
        }

        public void Select()
        {
            // The guard means that repeated calls, whether direct or through the SelectionChanged
            // handlers, update the flag and the storage only once.
            if (IsSelected == false)
            {
                IsSelected = true;
                _selectedMenuItemStorage.SetSelected(this);
            }

            // The filter and frame are told to select even when this item was already selected,
            // which keeps both in step.
            Filter.Select();
            TextureFrame.Select();
        }

        public void Dispose()
        {
            Filter.SelectionChanged -= OnFilterSelectionChanged;
            TextureFrame.SelectionChanged -= OnTextureSelectionChanged;
        }

        private void OnFilterSelectionChanged(bool isSelected)
        {
            if (isSelected)
            {
                Select();

                // Navigation runs after Select, so by this point the storage has already
                // unselected the previously selected item.
                _overlaysNavigator.NavigateToOverlayDetails(Filter);
            }
            else
            {
                UnSelect();

                _overlaysNavigator.NavigateBack();
            }
        }

        private void OnTextureSelectionChanged(bool isSelected)
        {
            if (isSelected)
                Select();
            else
                UnSelect();
        }

        public void UnSelect()
        {
            // This mirrors Select: the storage is cleared only once, but the filter and frame are
            // always told to unselect.
            if (IsSelected)
            {
                IsSelected = false;
                _selectedMenuItemStorage.SetSelected(null);
            }

            Filter.UnSelect();
            TextureFrame.UnSelect();
        }
    }
}
