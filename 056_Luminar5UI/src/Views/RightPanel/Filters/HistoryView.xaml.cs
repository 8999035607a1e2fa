/*
 * Code-behind for the history view that only loads its XAML.
 */
using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel.Filters
{
    public partial class HistoryView : UserControl
    {
        public HistoryView()
        {
            InitializeComponent();
        }
    }
}
