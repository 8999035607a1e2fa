using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Luminar5.UI.Behaviors;

//Behavior needed to avoid the chain of OnClick from GridViewItemComp->ThumbnailsStackPanel. After the click of the Hdr Preview Image, PreviewPanel was being hidden 
//because OnClick logic in ThumbnailsStackPanel
public class NoRaiseClickBehavior : Behavior<FrameworkElement>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        // Marking the bubbling click as handled keeps parent containers from acting on it, such as
        // hiding the preview panel.
        AssociatedObject.MouseLeftButtonDown += OnMouseLeftButtonDown;
    }

    private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        //This prevents the chain of OnClick from other UI elements
        e.Handled = true;
    }
}
