/*
 * Hosts the update screens in one window whose data context is UpdateViewModel. Close, Show and
 * ShowDialog go through the window's Dispatcher because model events arrive on other threads.
 * _isClosed keeps a late description event from showing a window that is already closed.
 */
using Common.Update.ViewModels;
using System.Windows;
using System.Windows.Input;

namespace Common.Update.Views
{
    public partial class UpdateView : Window
    {
        private readonly UpdateViewModel _updateViewModel;
        /// <summary>
        /// Set just before closing and never cleared.
        /// </summary>
        private bool _isClosed;

        /// <summary>
        /// Raised with the check's answer: whether a newer version is available.
        /// </summary>
        public event System.Action<bool> CheckFinished;

        public UpdateView()
        {
            InitializeComponent();
            _updateViewModel = new UpdateViewModel();
            _updateViewModel.UpdateFinished += OnUpdateFinished;
            _updateViewModel.DescriptionShowed += OnDescriptionShowed;
            _updateViewModel.CheckFinished += isUpdateAvailable => CheckFinished?.Invoke(isUpdateAvailable);
            DataContext = _updateViewModel;
        }

        private void OnUpdateFinished()
        {
            _isClosed = true;
            Dispatcher.Invoke(Close);
        }

        private void OnDescriptionShowed()
        {
            if (_isClosed)
            {
                return;
            }

            Dispatcher.Invoke(Show);
        }

        public void ShowDialog(bool canShowAsDialog)
        {
            _updateViewModel.SetDialogState(canShowAsDialog);

            // Background mode: the window stays hidden, and OnDescriptionShowed shows it
            // non-modally if an update is found.
            if (!canShowAsDialog)
            {
                return;
            }

            // Blocks until the window closes.
            Dispatcher.Invoke(ShowDialog);
        }

        private void OnViewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be dragged from anywhere on it; DragMove throws if the left button
            // is not down.
            Dispatcher.Invoke(DragMove);
        }
    }
}
