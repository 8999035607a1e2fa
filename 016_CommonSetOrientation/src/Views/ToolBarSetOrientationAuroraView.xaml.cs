/*
 * Toolbar control the orientation view model picks for one application ID; it only loads its
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Common.SetOrientation.Views
{
    public partial class ToolBarSetOrientationAuroraView : UserControl
    {
        public ToolBarSetOrientationAuroraView()
        {
            InitializeComponent();
        }
    }
}
