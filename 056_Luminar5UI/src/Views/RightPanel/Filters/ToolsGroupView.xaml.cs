/*
 * Scrolls a tools group's expander into view in two cases: after the expander opens while the
 * control is loaded, and when the group view model raises BringIntoView.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Luminar.RightPanel.ViewModels.TabsContent;
using System.Threading.Tasks;

namespace Luminar5.UI.Views.RightPanel.Filters
{
    /// <summary>
    /// Логика взаимодействия для ToolsGroupView.xaml
    /// </summary>
    public partial class ToolsGroupView : UserControl
    {
        #region Private members

        private FiltersGroupViewModel _filtersGroupViewModel;

        #endregion

        public ToolsGroupView()
        {
            // Subscribed before InitializeComponent, so a DataContext assigned by the markup is
            // also caught.
            DataContextChanged += OnDataContextChanged;

            InitializeComponent();

            var expandedChangedDescriptor = DependencyPropertyDescriptor.FromProperty(Expander.IsExpandedProperty, typeof(Expander));
            expandedChangedDescriptor.AddValueChanged(GroupExpander, GroupExpanderChanged);
        }

        private async void GroupExpanderChanged(object sender, System.EventArgs e)
        {
            // The IsLoaded check skips expansions that happen while the control is not yet in the
            // visual tree.
            if (sender is Common.UI.Controls.AutoScrolledExpander expander && expander.IsExpanded && IsLoaded)
            {
                await Task.Delay(300);
                expander.AutoBringIntoView();
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is FiltersGroupViewModel vm)
            {
                // A DataContext of any other type leaves the stored view model and its
                // subscription unchanged.
                _filtersGroupViewModel = vm;
                _filtersGroupViewModel.BringIntoView += OnBringIntoView;
            }
        }

        private void OnBringIntoView()
        {
            GroupExpander?.AutoBringIntoView();
        }

    }
}
