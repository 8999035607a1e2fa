/*
 * Overlays details page with no code beyond loading its markup, so what it displays comes entirely
 * from the markup and its data context.
 */
using System.Windows;
using System.Windows.Controls;
using Luminar.Styles.UserControls;
using Luminar5.Core.Resources.Interfaces;
using Color = System.Drawing.Color;
using Luminar5.UI.RightPanel;

namespace Luminar5.UI.Views.RightPanel.Overlays
{
    public partial class OverlayDetailsPage : Page
    {
        public OverlayDetailsPage()
        {
            InitializeComponent();
        }
    }
}
