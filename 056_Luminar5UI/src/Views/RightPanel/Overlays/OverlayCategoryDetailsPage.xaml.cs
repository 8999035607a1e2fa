/*
 * Code-behind for an overlays details page that only loads the XAML, leaving content and bindings
 * to the markup and its data context.
 */
using System.Windows;
using System.Windows.Controls;
using Common.Extensions;
using Luminar.Styles.UserControls;
using Luminar5.Core.Resources.Interfaces;
using Color = System.Drawing.Color;

namespace Luminar5.UI.Views.RightPanel.Overlays
{
    public partial class OverlayCategoryDetailsPage : Page
    {

        public OverlayCategoryDetailsPage()
        {
            InitializeComponent();
        }

    }            
}
