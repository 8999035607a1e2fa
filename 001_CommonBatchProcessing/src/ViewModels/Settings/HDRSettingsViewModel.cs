using Common.Core.DataModels;
using Common.MVVM;

namespace Common.BatchProcessing.ViewModels.Settings
{
    /// <summary>
    /// The HDR merge options; they apply only when the loaded images are brackets.
    /// </summary>
    public class HDRSettingsViewModel : ObservableItem
    {
        private HDRSettings _settings;
        private bool _isBracketedData;

        public HDRSettings Settings => _settings;

        public bool IsBracketedData
        {
            get => _isBracketedData;
            set => SetProperty(ref _isBracketedData, value);
        }

        public HDRSettingsViewModel Init(HDRSettings settings)
        {
            _settings = settings;
            RaisePropertyChanged(nameof(Settings));
            return this;
        }
    }
}
