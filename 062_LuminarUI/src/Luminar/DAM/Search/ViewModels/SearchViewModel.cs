using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.Common.Extensions;
using Common.MVVM;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Prism.Commands;
using Prism.Events;

namespace Luminar.DAM.Search.ViewModels
{
    /// <summary>
    /// The catalogue's smart search box, which the main content view model creates once it has
    /// started: it shows while the search is opened, and a search shows the images that match the
    /// text. The search runs only while the smart search extension is available.
    /// </summary>
    public class SearchViewModel : ObservableItem
    {
        private readonly ISearchManager _searchManager;
        private readonly ISmartSearchModel _smartSearch;
        private readonly IExtensionsManager _extensionsManager;
        private bool _isVisible;
        private string _searchText;
        private DelegateCommand _searchCommand;

        public SearchViewModel(ISearchManager searchManager, ISmartSearchModel smartSearch, IExtensionsManager extensionsManager,
            ILicenseChecker licenseChecker, IEventAggregator eventAggregator)
        {
            _searchManager = searchManager;
            _smartSearch = smartSearch;
            _extensionsManager = extensionsManager;
            eventAggregator.GetEvent<SearchDialogVisibilityChanged>().Subscribe(isVisible => IsVisible = isVisible, ThreadOption.UIThread, true);
        }

        public bool IsVisible
        {
            get => _isVisible;
            private set => SetProperty(ref _isVisible, value);
        }

        public bool IsAvailable => _extensionsManager.IsSmartSearchAvailable;

        public string SearchText
        {
            get => _searchText;
            set
            {
                SetProperty(ref _searchText, value);
                SearchCommand.RaiseCanExecuteChanged();
            }
        }

        public DelegateCommand SearchCommand => _searchCommand ??= new DelegateCommand(() => SearchAsync().DontAwaitLogError(),
            () => IsAvailable && !string.IsNullOrWhiteSpace(SearchText));

        public async Task SearchAsync()
        {
            string prompt = SearchText;
            var found = await Task.Run(() => _smartSearch.Search(prompt)).ConfigureAwait(false);
            _searchManager.ShowResults(found.Select(x => x.Id));
        }
    }
}
