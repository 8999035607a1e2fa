using System;
using Common.Web.Helpers;
using Luminar.DAM.AppBase.Models;
using Luminar.DAM.Core.Settings;
using Moq;
using Xunit;

namespace Tests.Sydalin
{
    /// <summary>
    /// The desktop notifications as the start runs them: the first launch's welcome and reminder, and
    /// the reminder at a later launch once its day has come.
    /// </summary>
    public class LuminarNotificationTests
    {
        [Fact]
        public void FirstLaunchSendsTheWelcome_AndTheReminderComesOnceOnItsDay()
        {
            var settings = new Mock<IDAMSettings>();
            settings.SetupAllProperties();
            settings.Object.IsFirstLaunch = true;
            var notification = new LuminarNotification(new PushNotificationApiHelper(), settings.Object);

            notification.SendSystemNotificationFirstLaunch();
            notification.SendNotification();

            Assert.True(settings.Object.ShowWelcomeNotification);
            Assert.Equal(DateTime.Today, settings.Object.FirstLaunchDate.Date);
            Assert.False(settings.Object.ShowSystemNotification);

            settings.Object.IsFirstLaunch = false;
            var firstLaunch = DateTime.Now.AddDays(-12);
            settings.Object.FirstLaunchDate = firstLaunch;
            notification.SendSystemNotificationFirstLaunch();
            notification.SendNotification();

            Assert.Equal(firstLaunch, settings.Object.FirstLaunchDate);
            Assert.True(settings.Object.ShowSystemNotification);
        }
    }
}
