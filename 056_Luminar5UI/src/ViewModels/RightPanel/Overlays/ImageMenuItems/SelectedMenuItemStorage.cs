/*
 * Holds the current item. Setting a different item, or null, unselects the previous one; setting
 * the same item does nothing.
 */
namespace Luminar5.UI.ViewModels.RightPanel.Overlays.ImageMenuItems
{
    internal class SelectedMenuItemStorage
    {
        private OverlayMenuItem? _current;

        public void SetSelected(OverlayMenuItem? frame)
        {
            if (_current != frame)
            {
                _current?.UnSelect();
                _current = frame;
            }
        }
    }
}
