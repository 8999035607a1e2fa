/*
 * Button type key with a single value, for the overlays button.
 */
namespace Luminar5.UI.ViewModels.RightPanel.Overlays.Button
{
    public enum OverlayButtonType
    {
        Overlays
    }
}
