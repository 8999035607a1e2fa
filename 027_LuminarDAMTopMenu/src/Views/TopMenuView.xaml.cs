using System.Windows;
using System.Windows.Controls;

namespace Luminar.DAM.TopMenu.Views
{
    /// <summary>
    /// Interaction logic for TopMenuView.xaml
    /// </summary>
    public partial class TopMenuView : UserControl
    {
        public TopMenuView()
        {
            // backgroundItem and the menu exist only after this loads the XAML.
            InitializeComponent();
        }
    }
}
