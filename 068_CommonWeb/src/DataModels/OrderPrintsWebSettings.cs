using Common.Web.Interfaces;

namespace Common.Web.DataModels
{
    /// <summary>
    /// The settings of the print ordering page; its script calls back the page's web client.
    /// </summary>
    public class OrderPrintsWebSettings : WebBrowserSettingsBase
    {
        public OrderPrintsWebSettings(IOrderPrintsWebClient webClient) : base(webClient)
        {
        }
    }
}
