/*
 * Code-behind for a user control whose constructor only builds the component tree from its XAML.
 */
using System.Windows.Controls;

using Prism.Events;

namespace Luminar5.UI.Views.LeftPanel.Layers
{
    /// <summary>
    /// Interaction logic for LayerBlendModeView.xaml.
    /// </summary>
    public partial class LayerBlendModeView : UserControl
    {
        public LayerBlendModeView()
        {
            InitializeComponent();
        }
    }
}
