/*
 * Code-behind for the left panel: once its frame loads, the frame is handed to a tabbed view
 * model, and IView navigation calls are relayed to the data context. If the data context is not
 * the expected view model type, or does not implement INavigationItem, these calls do nothing.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using Common.Infrastructure.Interfaces;
using Luminar5.Core.Templates.Navigation;
using Luminar5.UI.ViewModels.LeftPanel.Base;
using Luminar.Filters.Tabs;

namespace Luminar5.UI.Views.LeftPanel
{
    public partial class LeftPanelView : UserControl, IView
    {
        public LeftPanelView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The panel's view model shows its tabs in this frame.
        /// </summary>
        private void OnMainFrameLoaded(object sender, RoutedEventArgs e)
        {
            (DataContext as TabbedFrameViewModel<BaseLayersTabContent>)?.LoadedCommand.Execute((Frame)sender);
        }

        #region Implementation of IView

        /// <summary>
        /// Returns the WPF DataContext explicitly, so callers going through IView see the same
        /// object.
        /// </summary>
        object IView.DataContext => DataContext;

        Task IView.OnNavigateToAsync()
        {
            (DataContext as INavigationItem)?.OnNavigateTo();
            // Navigation runs synchronously, so a task that has already completed is returned.
            return Task.CompletedTask;
        }

        void IView.OnNavigateFrom()
        {
            (DataContext as INavigationItem)?.OnNavigateFrom();
        }
        #endregion
    }
}
