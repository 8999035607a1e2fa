/*
 * Window code-behind that only loads the share dialog's XAML layout.
 */
using System.Windows;

namespace Common.TabMenu.Views
{
    public partial class ShareDialog : Window
    {
        public ShareDialog()
        {
            InitializeComponent();
        }
    }
}
