/*
 * Code-behind for a user control that only loads its XAML markup and adds no behavior of its own.
 */
using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel.Filters.FilterItems
{
    /// <summary>
    /// Логика взаимодействия для ExpandableFilterItemView.xaml
    /// </summary>
    public partial class ExpandableFilterItemView : UserControl
    {
        public ExpandableFilterItemView()
        {
            InitializeComponent();
        }
    }
}
