/*
 * Binds the download screen: it listens to the model's start, progress and finish actions and
 * moves from IsPreparing to showing progress, then to IsLoaded. The progress text shows downloaded
 * and total megabytes. Install is enabled only while the installer file exists, and a failed
 * download ends the flow through FinishUpdating. LoadingStarted arrives from the download worker's
 * background thread, and property changes raise notifications from there.
 */
using System.Linq.Expressions;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Update.Models;
using Prism.Commands;

namespace Common.Update.ViewModels
{
    public class LoadUpdateViewModel : ObservableItem
    {
        private readonly LoadUpdateModel _loadUpdateModel;

        private bool _isPreparing;
        private bool _isLoading;
        private bool _isLoaded;
        private double _packageSize;
        private double _packageProgress;

        private DelegateCommand _cancelCommand;
        private DelegateCommand _installCommand;

        /// <summary>
        /// Translated on every read; the arguments are progress, then size.
        /// </summary>
        private string _progressTemplate => "{0} MB of {1} MB".Translate();

        public LoadUpdateViewModel(LoadUpdateModel loadUpdateModel)
        {
            _loadUpdateModel = loadUpdateModel;
            // Added with += to the shared model, so a later view model on the same model runs its
            // handlers alongside this one's.
            _loadUpdateModel.LoadingStarted += OnLoadingStarted;
            _loadUpdateModel.ProgressChanged += OnProgressChanged;
            _loadUpdateModel.UpdateLoaded += OnUpdateLoaded;
            // Stays in the preparing state until LoadingStarted reports the size.
            IsPreparing = true;
        }

        public bool IsPreparing
        {
            get => _isPreparing;
            set
            {
                _isPreparing = value;
                RaisePropertyChanged(() => IsPreparing);
            }
        }
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                RaisePropertyChanged(() => IsLoading);
            }
        }
        public bool IsLoaded
        {
            get => _isLoaded;
            set
            {
                _isLoaded = value;
                RaisePropertyChanged(() => IsLoaded);
            }
        }

        public double PackageSize
        {
            get => _packageSize;
            set
            {
                _packageSize = value;
                RaisePropertyChanged(() => PackageSize);
                // Progress is derived from both values, so a change to either one refreshes it.
                RaisePropertyChanged(() => Progress);
            }
        }
        public double PackageProgress
        {
            get => _packageProgress;
            set
            {
                _packageProgress = value;
                RaisePropertyChanged(() => PackageProgress);
                RaisePropertyChanged(() => Progress);
            }
        }
        /// <summary>
        /// E.g. progress 1.23 and size 52.43 give "1.2 MB of 52.4 MB" before translation, in the
        /// current culture's number format.
        /// </summary>
        public string Progress => string.Format(_progressTemplate, PackageProgress.ToString("N1"), PackageSize.ToString("N1"));

        public DelegateCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new DelegateCommand(CancelCommandExecute));
        public DelegateCommand InstallCommand => _installCommand ?? (_installCommand = new DelegateCommand(InstallCommandExecute, InstallCommandCanExecute));

        private void OnProgressChanged(double progress)
        {
            // Values above the reported size are dropped, so the display stays at or below the
            // total; with size 0, progress stays at 0.
            if (progress <= PackageSize)
            {
                PackageProgress = progress;
            }
        }

        private void OnUpdateLoaded(bool isSuccess)
        {
            IsLoaded = isSuccess;
            // Refreshes the Install button now that the file may exist.
            InstallCommand.RaiseCanExecuteChanged();

            if (!isSuccess)
            {
                // A failed or cancelled download ends the flow, which closes the window.
                _loadUpdateModel.FinishUpdating();
            }
        }

        private void OnLoadingStarted(double size)
        {
            IsPreparing = false;
            // Progress is reset before the size, so the text never shows old progress against the
            // new size.
            PackageProgress = 0;
            PackageSize = size;
        }

        private void CancelCommandExecute()
        {
            _loadUpdateModel.FinishUpdating();
        }

        private void InstallCommandExecute()
        {
            _loadUpdateModel.InstallUpdate();
        }

        private bool InstallCommandCanExecute()
        {
            return _loadUpdateModel.CanInstallUpdate();
        }
    }
}
