/*
 * Shows a view model in a modal startup window for data migration. The result comes from the view
 * model's ShowAsync, not from the window. The window is closed when that task ends, whether it
 * completes or fails.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Luminar5.UI.Migration.ViewModels;

namespace Luminar5.UI.Migration.MigrationWindows
{
    public partial class StartupMigrationWindow : Window
    {
        public StartupMigrationWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
        }

        public async Task<T> ShowDialogAsync<T>(IDialogView<T> dataContext)
        {
            // Queued with BeginInvoke because ShowDialog blocks, and the result is awaited from
            // ShowAsync.
            Dispatcher?.BeginInvoke(GetShowDialogAction<T>(dataContext));
            try
            {
                return await dataContext.ShowAsync().KeepContext();
            }
            catch (Exception ex)
            {
                Log.Warning(ex);
                // Failures are logged and rethrown, and the finally block still closes the window.
                throw;
            }
            finally
            {
                Dispatcher?.Invoke(Close);
            }
        }

        /// <summary>
        /// A window that is already visible only gets the new DataContext and is activated, because
        /// calling ShowDialog on a visible window throws.
        /// </summary>
        private Action GetShowDialogAction<T>(object dataContext)
        {
            return () =>
            {
                DataContext = dataContext;
                if (IsVisible)
                {
                    Activate();
                    return;
                }
                ShowDialog();
            };
        }

        private void OnLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing the left mouse button anywhere on the window lets the user drag it.
            DragMove();
        }
    }
}
