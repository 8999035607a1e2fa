/*
 * Code-behind whose sole work is loading the view's markup in its constructor.
 */
using System.Windows.Controls;

namespace Luminar.DAM.Gallery.Views
{
    public partial class LuminarMobileEmptyStateView : UserControl
    {
        public LuminarMobileEmptyStateView()
        {
            InitializeComponent();
        }
    }
}
