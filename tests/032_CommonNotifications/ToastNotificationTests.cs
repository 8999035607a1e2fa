/*
 * Checks by substring search that the export toast's XML carries the Export launch argument, the
 * heading text, and a button whose arguments are Launch.
 */
using Common.Notifications;
using Xunit;

namespace Tests.CommonNotifications
{
    public class ToastNotificationTests
    {
        [Fact]
        public void ExportNotification_HasItsHeadingTextAndLaunchButton()
        {
            var content = new NotificationFactory().GetExportNotificationContent();

            string xml = content.GetContent();
            Assert.Contains("launch=\"Export\"", xml);
            Assert.Contains("<text>Your photos are waiting for you!</text>", xml);
            Assert.Contains("arguments=\"Launch\"", xml);
        }
    }
}
