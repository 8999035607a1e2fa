/*
 * Overlays tab page: creating it loads its markup and nothing more.
 */
using System.Windows;
using System.Windows.Controls;


namespace Luminar5.UI.Views.RightPanel.Overlays
{
    public partial class OverlaysTabPage : Page
    {
        public OverlaysTabPage()
        {
            InitializeComponent();
        }



    }
}
