/*
 * Base view model for pages that a navigation service shows inside a dialog. It exposes a title,
 * busy and reset flags, and lazily built Loaded, Next, Back and Cancel commands whose bodies are
 * virtual hooks for subclasses. When the view's Loaded command fires, the page refreshes the
 * service, awaits OnNavigatedTo with the service's current mode and parameter, refreshes again and
 * then calls OnDataLoaded. Cancel and Back pass through to the service. Finish clears the
 * service's current view key, closes the dialog and returns focus to the main window.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Common.Infrastructure.Messages;
using Common.MVVM;
using Luminar.UI.Interfaces;
using Prism.Commands;

namespace Luminar.UI.Models
{
    public abstract class BaseNavigationViewModel : ObservableItem
    {
        private bool _isBusy;
        private bool _isCanReset;

        private string _title;
	    /// <summary>
	    /// Shared with subclasses. It supplies the navigation mode and parameter on load and
	    /// receives refresh, back and close requests.
	    /// </summary>
	    protected readonly INavigationService _navigationService;

        private ICommand _loadedCommand;
        private DelegateCommand _goNextCommand;
        private DelegateCommand _goBackCommand;
        private DelegateCommand _cancelCommand;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public bool IsCanReset
        {
            get => _isCanReset;
            set => SetProperty(ref _isCanReset, value);
        }

        public virtual bool IsHdrSettingsEnabled => false;

        public virtual bool IsNotSingleBracket => true;

        public bool IsSettingsEnabled { get; set; }

        /// <summary>
        /// Each command is created on first read and then cached, so bindings and any later
        /// RaiseCanExecuteChanged call work on one instance per view model.
        /// </summary>
        public ICommand LoadedCommand => _loadedCommand ?? (_loadedCommand = new DelegateCommand(OnLoaded));        
        public DelegateCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new DelegateCommand(OnCancel));        
        /// <summary>
        /// Subclasses override GoNextCommandCanExecute to gate Next. Prism's DelegateCommand
        /// re-queries that answer only when the cached command raises CanExecuteChanged.
        /// </summary>
        public DelegateCommand GoNextCommand => _goNextCommand ?? (_goNextCommand = new DelegateCommand(GoNextCommandExecute, GoNextCommandCanExecute));

        public DelegateCommand GoBackCommand => _goBackCommand ?? (_goBackCommand = new DelegateCommand(GoBackCommandExecute, GoBackCommandCanExecute));

        protected BaseNavigationViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        protected abstract void GoNextCommandExecute();
        
        public virtual Task OnNavigatedTo(NavigationMode mode, object parameter = null)
        {
            return Task.CompletedTask;
        }
        
        public virtual bool CanGoBack()
        {
            return true;
        }

        public virtual void CleanData()
        {
        }

        public virtual void Reset()
        {
        }

        public virtual void KeyDownCommand(System.Windows.Input.KeyEventArgs args)
        {
        }
        
        /// <summary>
        /// This is async void because it runs as a command handler. OnDataUpdated runs both before
        /// and after the await, so the service is refreshed with the initial state and again with
        /// whatever OnNavigatedTo loaded. OnDataLoaded runs last.
        /// </summary>
        private async void OnLoaded()
        {
            OnDataUpdated();
            await OnNavigatedTo(_navigationService.CurrentMode, _navigationService.Parameter);
            OnDataUpdated();            
            OnDataLoaded();
        }

        protected virtual void OnDataUpdated()
        {
            _navigationService.OnDataUpdated();
        }

        protected virtual void OnDataLoaded()
        {
        }

        protected virtual void OnCancel()
        {
            Finish();
        }

        protected void Finish()
        {
            // The current view key is cleared first, then the dialog closes. The application or
            // its main window may be absent, hence the null-conditional focus call.
            _navigationService.CurrentViewKey = null;
            _navigationService.CloseDialog();
            Application.Current?.MainWindow?.Focus();
        }

        protected virtual bool GoNextCommandCanExecute()
        {
            return true;
        }

        protected virtual bool GoBackCommandCanExecute()
        {
            return true;
        }

        protected virtual void GoBackCommandExecute()
        {
            _navigationService.GoBack();
        }

        protected virtual bool ResetCommandCanExecute()
        {
            return IsCanReset;
        }        

        public virtual void RemoveAllImages()
        {
        }
    }
}
