using Common.Infrastructure.Events.LicenseEvents;
using Common.Infrastructure.Logics;
using Luminar.UI.Controls;
using Luminar.UI.Extensions;
using Luminar.UI.Shortcuts;
using Luminar5.UI.MainOptimizations;
using Luminar5.UI.ViewModels;
using System.Windows;
using System.Windows.Input;
using Prism.Events;

namespace Luminar5.UI.Views
{
    /// <summary>
    /// Logika interakcji dla klasy MainContentView.xaml
    /// </summary>
    public partial class MainContentView
    {
        public MainContentView()
        {
            InitializeComponent();
            // Focus is moved on Loaded, not in the constructor, because focus cannot move before
            // the view is in a live visual tree.
            Loaded += MainContentLoaded;

            // While the licence holds the program, only the module's view (the licence screen)
            // takes input: the panels, the image strip, the settings bar and a web page do not.
            EventContainer.EventInstance.EventAggregator.GetEvent<LicenseLockChanged>().Subscribe(OnLicenseLockChanged, ThreadOption.UIThread, true);
            OnLicenseLockChanged(NavigationManager.Instance.IsLockedByLicense);
        }

        private void OnLicenseLockChanged(bool isLocked)
        {
            foreach (UIElement element in MainGrid.Children)
            {
                if (element != MainContent)
                {
                    element.IsEnabled = !isLocked;
                }
            }
        }

        private void MainContentLoaded(object sender, RoutedEventArgs e)
        {
            ChangeFocus();
        }

        /// <summary>
        /// A click on the catalogue's tabs opens the catalogue of the tab now selected.
        /// </summary>
        private void OnLibraryTabClicked(object sender, MouseButtonEventArgs e)
        {
            (DataContext as MainContentViewModel)?.LibraryTabChangedCommand.Execute();
        }

        private void ChangeFocus()
        {
            var request = new TraversalRequest(FocusNavigationDirection.Next);
            if (request != null)
            {
                MoveFocus(request);
            }
        }
    }
}
