/*
 * Code-behind that only loads the XAML markup for this view.
 */
using System.Windows;
using System.Windows.Controls;

namespace Luminar.UI.Views.Trial
{
    public partial class ChangePasswordView : UserControl
    {
        public ChangePasswordView()
        {
            InitializeComponent();
        }

    }
}
