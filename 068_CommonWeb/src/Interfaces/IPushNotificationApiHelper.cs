using System.Threading.Tasks;
using Common.Web.DataModels.PushNotifications;

namespace Common.Web.Interfaces
{
    /// <summary>
    /// Asks the notification server what to show for this launch of the program.
    /// </summary>
    public interface IPushNotificationApiHelper
    {
        Task<PushNotificationResponse> GetNotificationDataAsync(int launchNumber);
    }
}
