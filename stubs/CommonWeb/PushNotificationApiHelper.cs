// Stand-in for the client of the maker's push-notification server (Common.Web.Helpers), which is
// not here: every request fails as one to a server that can't be reached does, so the program's
// poll logs it and asks again after its default wait, and no server notification is shown.
using System.Net.Http;
using System.Threading.Tasks;
using Common.Web.DataModels.PushNotifications;
using Common.Web.Interfaces;

namespace Common.Web.Helpers
{
    public class PushNotificationApiHelper : IPushNotificationApiHelper
    {
        public Task<PushNotificationResponse> GetNotificationDataAsync(int launchNumber)
        {
            return Task.FromException<PushNotificationResponse>(
                new HttpRequestException("The notification server can't be reached."));
        }
    }
}
