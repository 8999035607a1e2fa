/*
 * Modal window for installing plugins. The constructor attaches the window to the active
 * application window, then gives it a view model built from the plugin manager. The interface's
 * ShowDialog opens it modally, dragging the header moves it, and a button click closes it.
 */
using Common.Infrastructure.Interfaces.Plugin;
using Luminar.UI.ViewModels.Plugin;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Luminar.UI.Views.Plugin
{
    /// <summary>
    /// Interaction logic for InstallPluginView.xaml
    /// </summary>
    public partial class InstallPluginView : Window, IPluginInstallView
    {
        public InstallPluginView(IPluginManager pluginManager)
        {
            InitializeComponent();
            SetOwner();
            LoadDataContext(pluginManager);
        }

        private void LoadDataContext(IPluginManager pluginManager)
        {
            DataContext = new InstallPluginViewModel(pluginManager);
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        void IPluginInstallView.ShowDialog()
        {
            ShowDialog();
        }

        private void OnHeaderMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // The check is needed because DragMove throws unless the left mouse button is
                // down.
                DragMove();
            }
        }

        private void SetOwner()
        {
            // Any failure while finding an owner is swallowed, so the window can still open,
            // unowned or with default placement.
            try
            {
                // Set the owner of the window to the currently active window
                var activeWindow = System.Windows.Application.Current.Windows.Cast<System.Windows.Window>().FirstOrDefault(w => w.IsActive) ??
                                   System.Windows.Application.Current.MainWindow;

                // An owner that is not visible is skipped, and the dialog then centers on the
                // screen instead.
                if (activeWindow is not null && activeWindow.IsVisible)
                {
                    Owner = activeWindow;
                }

                // Center the child window over its owner
                WindowStartupLocation = Owner is not null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
            }
            catch
            {
                // ignored
            }
        }
    }
}
