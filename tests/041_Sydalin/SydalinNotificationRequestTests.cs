/*
 * Checks SydalinNotificationRequest, which asks the push-notification API for notifications using
 * the launch number from settings. It hands each notification that has not yet ended to the
 * notification manager as a deferred notification. It then returns how many seconds to wait before
 * polling again. The API and the manager are mocks, so the tests set the server's response and
 * verify which notifications were sent.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Core.Helpers;
using Common.Core.Interfaces;
using Common.Web.DataModels.PushNotifications;
using Common.Web.Interfaces;
using Luminar.DAM.AppBase.Models;
using Luminar.DAM.Core.Settings;
using Moq;
using Xunit;

namespace Tests.Sydalin
{
    /// <summary>
    /// The server notification poll: which notifications are shown, and when the server is asked again.
    /// </summary>
    public class SydalinNotificationRequestTests
    {
        private readonly Mock<INotificationManager> _notifications = new Mock<INotificationManager>();
        private readonly Mock<IPushNotificationApiHelper> _api = new Mock<IPushNotificationApiHelper>();
        private readonly Mock<IDAMSettings> _settings = new Mock<IDAMSettings>();

        private SydalinNotificationRequest CreateRequest()
        {
            // The first test's API setup matches only launch number 7, so the request must pass
            // exactly the value read from settings.
            _settings.Setup(s => s.LaunchNumber).Returns(7);
            return new SydalinNotificationRequest(_notifications.Object, _api.Object, _settings.Object);
        }

        [Fact]
        public async Task ActiveNotificationsAreScheduled_EndedOnesSkipped_AndTheServerSaysWhenToAskAgain()
        {
            // Timestamps are in seconds: a Next 600 ahead of now comes back as an interval of
            // about 600, and a failure gives 300 for five minutes.
            var now = DateTimeHelper.GetTimeStamp();
            // Items are placed relative to now (one starting later, one already running, one
            // already ended), plus a null entry that must be skipped without throwing.
            _api.Setup(a => a.GetNotificationDataAsync(7)).ReturnsAsync(new PushNotificationResponse
            {
                Next = now + 600,
                Result = new List<PushNotificationItem>
                {
                    new PushNotificationItem { Title = "soon", Text = "a", Start = now + 100, End = now + 200 },
                    new PushNotificationItem { Title = "started", Text = "b", Start = now - 500, End = now + 100 },
                    new PushNotificationItem { Title = "ended", Text = "c", Start = now - 500, End = now - 100 },
                    null
                }
            });

            var interval = await CreateRequest().GetNextIntervalAsync();

            // The interval is Next minus the current time, which is 600 less the few seconds spent
            // between reading now and the request, hence the 595–600 range.
            Assert.InRange(interval.Value, 595, 600);
            _notifications.Verify(n => n.SendDeferredNotification("soon", "a", It.IsAny<DateTime>()), Times.Once);
            _notifications.Verify(n => n.SendDeferredNotification("started", "b", It.IsAny<DateTime>()), Times.Once);
            _notifications.Verify(n => n.SendDeferredNotification("ended", It.IsAny<string>(), It.IsAny<DateTime>()), Times.Never);
        }

        [Fact]
        public async Task AFailedRequestWaitsTheDefaultFiveMinutes()
        {
            // The request catches an HttpRequestException from the API instead of passing it on.
            _api.Setup(a => a.GetNotificationDataAsync(It.IsAny<int>())).ThrowsAsync(new System.Net.Http.HttpRequestException());

            var interval = await CreateRequest().GetNextIntervalAsync();

            // On failure the interval falls back to 300 seconds, and no notification is sent.
            Assert.Equal(300, interval.Value);
            _notifications.VerifyNoOtherCalls();
        }
    }
}
