using System.Threading.Tasks;
using Common.MVVM;
using Luminar.UI.Services;
using Prism.Commands;

namespace Luminar.UI.ViewModels.Dialogs
{
    /// <summary>
    /// Offers the store's codec pack for a video the player can't decode. Process waits for the
    /// user's choice, then for the store's install, and gives whether the pack is installed.
    /// </summary>
    public class VideoCodecPackInfoViewModel : ObservableItem
    {
        private readonly CodecPackStore _store = new CodecPackStore();
        private readonly TaskCompletionSource<bool> _choice = new TaskCompletionSource<bool>();
        private bool _isInstalling;

        public VideoCodecPackInfoViewModel()
        {
            InstallCommand = new DelegateCommand(() => _choice.TrySetResult(true), () => !IsInstalling);
            CancelCommand = new DelegateCommand(() => _choice.TrySetResult(false));
        }

        public DelegateCommand InstallCommand { get; }

        public DelegateCommand CancelCommand { get; }

        public bool IsInstalling
        {
            get => _isInstalling;
            private set => SetProperty(ref _isInstalling, value, InstallCommand.RaiseCanExecuteChanged);
        }

        public async Task<bool> Process(string packageId)
        {
            if (!await _choice.Task)
                return false;

            IsInstalling = true;
            try
            {
                return await _store.InstallAsync(packageId);
            }
            finally
            {
                IsInstalling = false;
            }
        }
    }
}
