using System.Windows.Controls;

namespace Common.Styles.UserControls
{
    /// <summary>
    /// The background layer that an image view lays under its popups.
    /// </summary>
    public class PopupBackgroundColor : UserControl
    {
    }
}
