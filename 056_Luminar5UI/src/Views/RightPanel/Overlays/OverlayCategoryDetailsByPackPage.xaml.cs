/*
 * An overlays details page whose constructor loads its markup; the code-behind adds no handlers,
 * fields or logic.
 */
using System.Windows;
using System.Windows.Controls;
using Luminar.Styles.UserControls;
using Luminar5.Core.Resources.Interfaces;

namespace Luminar5.UI.Views.RightPanel.Overlays
{
    public partial class OverlayCategoryDetailsByPackPage : Page
    {

        public OverlayCategoryDetailsByPackPage()
        {
            InitializeComponent();
        }


    }
}
