using System.Windows.Controls;

namespace Luminar5.UI.Views.LeftPanel.Layers
{
    /// <summary>
    /// Interaction logic for AddNewLayerView.xaml.
    /// </summary>
    public partial class AddNewLayerView : Page
    {
        /// <summary>
        /// The page has no logic beyond loading its XAML.
        /// </summary>
        public AddNewLayerView()
        {
            InitializeComponent();
        }
    }
}
