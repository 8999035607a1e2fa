using Common.MVVM;

namespace Common.BatchProcessing.DataModels
{
    /// <summary>
    /// A row of the saved settings list. Exist is false for a new row that is not saved yet.
    /// </summary>
    public class SettingsPresetData : ObservableItem
    {
        private string _name;
        private bool _exist;
        private bool _selected;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public bool Exist
        {
            get => _exist;
            set => SetProperty(ref _exist, value);
        }

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }
    }
}
