/*
 * Code-behind that only loads the view's markup through InitializeComponent and adds no logic.
 */
using System.Windows.Controls;

namespace Luminar.DAM.Gallery.Views
{
    public partial class HorizontalStripeView : UserControl
    {
        public HorizontalStripeView()
        {
            InitializeComponent();
        }
    }
}
