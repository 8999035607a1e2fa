/*
 * Code-behind that only loads the Twitter share view's XAML layout.
 */
using System.Windows.Controls;

namespace Common.TabMenu.Views
{
    public partial class TwitterShareView : UserControl
    {
        public TwitterShareView()
        {
            InitializeComponent();
        }
    }
}
