using Common.MVVM;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Prism.Events;

namespace Luminar.DAM.Search.ViewModels
{
    /// <summary>
    /// The catalogue's search, which the main content view model creates once it has started; no
    /// view binds to it and no caller uses a member of it.
    /// </summary>
    public class SearchViewModel : ObservableItem
    {
        public SearchViewModel(ISearchManager searchManager, ISmartSearchModel smartSearch, IExtensionsManager extensionsManager,
            ILicenseChecker licenseChecker, IEventAggregator eventAggregator)
        {
        }
    }
}
