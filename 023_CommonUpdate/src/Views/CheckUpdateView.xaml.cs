/*
 * Code-behind for a user control whose layout InitializeComponent loads from markup.
 */
using System.Windows.Controls;

namespace Common.Update.Views
{
    public partial class CheckUpdateView : UserControl
    {
        public CheckUpdateView()
        {
            InitializeComponent();
        }
    }
}
