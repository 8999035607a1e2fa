using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.Web.DataModels;
using Common.Web.Interfaces;
using Common.WebBrowser.ViewModels;

namespace Luminar.DAM.Gallery.VIewModels
{
    /// <summary>
    /// The published web page, opened with the signed-in user's token; the page's script tells
    /// its size (<see cref="WebViewModel.SetBrowserSize"/>).
    /// </summary>
    public class DisplayWebPageViewModel : ResponsiveWebViewModel
    {
        public DisplayWebPageViewModel(IWebBrowserSettings settings,
                                       ISpecialWebHelper specialWebHelper,
                                       IInternetConnectionMonitor connectionMonitor,
                                       IDispatcher dispatcher,
                                       string authToken)
            : base(settings, specialWebHelper, connectionMonitor, dispatcher, string.IsNullOrEmpty(authToken) ? null : authToken)
        {
        }
    }
}
