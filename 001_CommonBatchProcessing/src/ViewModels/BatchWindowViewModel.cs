using Common.BatchProcessing.ViewModels.Base;
using Common.MVVM;

namespace Common.BatchProcessing.ViewModels
{
    /// <summary>
    /// The batch dialog: its title and the page it shows.
    /// </summary>
    public class BatchWindowViewModel : ObservableItem
    {
        private string _title;
        private BatchBaseViewModel _currentViewModel;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public BatchBaseViewModel CurrentViewModel
        {
            get => _currentViewModel;
            set => SetProperty(ref _currentViewModel, value);
        }
    }
}
