using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Luminar5.UI.Behaviors;

//Behavior needed to avoid click inside the popup is collapsing it, we want the user control the closure of the popup.
public class NoRaiseClickPopupBehavior : Behavior<Popup>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        // The tunnelling preview event is used so the check runs before any child inside the popup
        // sees the click. It is handled only while the popup is closed, so clicks on an open popup
        // pass through as usual.
        AssociatedObject.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
    }

    private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (!AssociatedObject.IsOpen)
        {
            //This prevents the chain of OnClick from other UI elements
            e.Handled = true;
        }
    }
}
