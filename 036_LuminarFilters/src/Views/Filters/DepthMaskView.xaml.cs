/*
 * Code-behind for the depth mask view; its constructor only loads the XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Interaction logic for DepthMaskView.xaml
    /// </summary>
    public partial class DepthMaskView : UserControl
    {
        public DepthMaskView()
        {
            InitializeComponent();
        }
    }
}
