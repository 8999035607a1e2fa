/*
 * Drives the visual states of the drop area. A Border that allows dropping switches to DragOver
 * when a drag enters it, and back to Normal when the drag leaves or drops. Senders that are not
 * Borders, or whose AllowDrop is off, are left untouched.
 */
using Common.Filters;
using Common.Filters.Models.Settings;
using Common.MVVM.Extensions;
using Common.UI;
using Common.UI.Interfaces;
using Common.UI.Panels;
using Common.Web.Helpers;
using CustomizationProperties.Luminar.Base;
using Luminar.DAM.Core.Assets;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Library.Interfaces.Library;
using System.Windows;
using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel.Library.PhotoRestoration
{
    /// <summary>
    /// Interaction logic for PhotoRestorationTool.xaml
    /// </summary>
    public partial class PhotoRestorationTool : UserControl
    {
        public PhotoRestorationTool()
        {
            InitializeComponent();
        }

        private void OnDragEnter(object sender, DragEventArgs e)
        {
            if (sender is Border bd && bd.AllowDrop)
            {
                // The true argument plays the state's transitions rather than jumping straight to
                // it.
                VisualStateManager.GoToElementState(bd, "DragOver", true);
            }
        }

        private void OnDragLeave(object sender, DragEventArgs e)
        {
            if (sender is Border bd && bd.AllowDrop)
            {
                VisualStateManager.GoToElementState(bd, "Normal", true);
            }
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            // Dropping only restores the Normal look here; this handler does not read the dropped
            // data.
            if (sender is Border bd && bd.AllowDrop)
            {
                VisualStateManager.GoToElementState(bd, "Normal", true);
            }
        }
    }
}
