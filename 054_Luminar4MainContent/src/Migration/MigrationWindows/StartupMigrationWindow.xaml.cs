/*
 * Hosts a dialog view model in a centered, draggable modal window and turns the dialog's outcome
 * into an awaitable result. ShowDialogAsync queues the window display on the dispatcher and awaits
 * the view model's ShowAsync. It logs and rethrows any failure, and it closes the window whether
 * the await succeeds or throws.
 */
using System.Windows;
using System.Windows.Input;
using System.Threading.Tasks;
using Luminar4.MainContent.Migration.ViewModels;
using Common.Infrastructure.Logics.Loggers;

namespace Luminar4.MainContent.Migration.MigrationWindows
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
            // BeginInvoke queues rather than runs the display, because ShowDialog blocks until the
            // window closes, and the await below must start first.
            Dispatcher?.BeginInvoke(GetShowDialogAction<T>(dataContext));

            try
            {
                return await dataContext.ShowAsync().ConfigureAwait(true);
            }
            catch(System.Exception ex)
            {
                Log.Warning(ex);
                throw;
            }
            finally
            {
                Dispatcher?.Invoke(Close);
            }
        }

        private System.Action GetShowDialogAction<T>(object dataContext)
        {
            return () =>
            {
                DataContext = dataContext;
                // An already visible window is only activated, since ShowDialog on a visible
                // window throws in WPF.
                if (IsVisible)
                    Activate();
                else
                    ShowDialog();
            };
        }

        private void OnLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
