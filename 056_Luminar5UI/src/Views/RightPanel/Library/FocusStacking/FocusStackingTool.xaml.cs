/*
 * Toggles a Border between the DragOver and Normal visual states as a drag enters, leaves or
 * drops, only for borders with AllowDrop set; it reads no drag data.
 */
using System.Windows;
using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel.Library.FocusStacking
{
    public partial class FocusStackingTool : UserControl
    {
        public FocusStackingTool()
        {
            InitializeComponent();
        }

        private void OnDragEnter(object sender, DragEventArgs e)
        {
            if (sender is Border b && b.AllowDrop)
            {
                VisualStateManager.GoToElementState(b, "DragOver", true);
            }
        }

        private void OnDragLeave(object sender, DragEventArgs e)
        {
            if (sender is Border b && b.AllowDrop)
            {
                VisualStateManager.GoToElementState(b, "Normal", true);
            }

        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            // Drop resets the state as leave does, so the border does not stay in DragOver after
            // the drag ends.
            if (sender is Border b && b.AllowDrop)
            {
                VisualStateManager.GoToElementState(b, "Normal", true);
            }
        }

    }
}
