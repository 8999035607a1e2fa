using System;
using Common.Infrastructure.Logics.Special;

namespace Common.Infrastructure.WebBrowser.Logics
{
    /// <summary>
    /// Web page addresses as the program opens them.
    /// </summary>
    public static class UrlHelper
    {
        /// <summary>
        /// The address with the place it is opened from added as its campaign; unchanged for no place.
        /// </summary>
        public static string AddUtmParams(string url, UtmEventsEnum utmEvent)
        {
            var campaign = utmEvent.GetCampaign();
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(campaign))
                return url;

            var separator = url.Contains('?') ? "&" : "?";
            return url + separator + "utm_campaign=" + Uri.EscapeDataString(campaign);
        }
    }
}
