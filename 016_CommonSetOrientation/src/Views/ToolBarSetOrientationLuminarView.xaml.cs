/*
 * Toolbar control the orientation view model picks for two application IDs; it only loads its
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Common.SetOrientation.Views
{
    public partial class ToolBarSetOrientationLuminarView : UserControl
    {
        public ToolBarSetOrientationLuminarView()
        {
            InitializeComponent();
        }
    }
}
