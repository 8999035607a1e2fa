/*
 * Templates panel view that implements IView by forwarding navigate-to and navigate-from to its
 * data context when that context is an INavigationItem, and otherwise doing nothing.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Common.Infrastructure.Interfaces;
using Luminar5.Core.Templates.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Templates;

namespace Luminar5.UI.Views.RightPanel.Templates
{
    public partial class TemplatesView : UserControl, IView
    {
        public TemplatesView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The notification runs inline and an already completed task is returned, so a caller that
        /// awaits this continues at once.
        /// </summary>
        Task IView.OnNavigateToAsync()
        {
            (DataContext as INavigationItem)?.OnNavigateTo();
            return Task.CompletedTask;
        }

        void IView.OnNavigateFrom()
        {
            (DataContext as INavigationItem)?.OnNavigateFrom();
        }

        /// <summary>
        /// Explicit implementation that exposes the element's WPF DataContext through the
        /// interface.
        /// </summary>
        object IView.DataContext => DataContext;

        /// <summary>
        /// The panel's view model keeps the frame its tabs are shown in.
        /// </summary>
        private void OnFrameLoaded(object sender, RoutedEventArgs e)
        {
            (DataContext as PresetsTabViewModel)?.LoadedCommand.Execute((Frame)sender);
        }
    }
}
