/*
 * Button type key with a single value, for the layers button.
 */
namespace Luminar5.UI.ViewModels.LeftPanel.Button
{
    public enum LayerButtonType
    {
        Layers
    }
}
