/*
 * Shows a welcome toast on first launch and a follow-up export notification on the first Saturday
 * at least six days later, using settings flags so each is sent once.
 * SendSystemNotificationFirstLaunch records the launch date, sends the welcome and schedules a
 * deferred toast for that Saturday. SendNotification, called on later runs, sends the export
 * notification directly once that date has arrived.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Logics.Special;
using Common.Notifications;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Scheduling;
using Luminar.DAM.Core.Settings;
using System;

namespace Luminar.DAM.AppBase.Models
{
    public class LuminarNotification
    {
        /// <summary>
        /// Shared by the scheduled server request and by the local welcome and export
        /// notifications.
        /// </summary>
        private readonly INotificationManager _notificationManager;
        private readonly IDAMSettings _settings;
        private readonly RequestScheduler _requestScheduler;

        public LuminarNotification(IPushNotificationApiHelper apiHelper, IDAMSettings settings)
        {
            _settings = settings;
            _notificationManager = new ToastNotificationManager(new NotificationFactory());
            SydalinNotificationRequest request = new SydalinNotificationRequest(_notificationManager, apiHelper, settings);
            _requestScheduler = new RequestScheduler(request, -1);
        }

        public void SendSystemNotificationFirstLaunch()
        {
            // ShowWelcomeNotification also means the welcome was already sent, so this block runs
            // at most once even if IsFirstLaunch stays true.
            if (_settings.IsFirstLaunch && !_settings.ShowWelcomeNotification)
            {
                // Stored before use because SendNotification later recomputes the same target date
                // from it.
                _settings.FirstLaunchDate = DateTime.Now;
                DateTime notificationDate = GetNotificationDate(_settings.FirstLaunchDate);
                SendWelcomeNotification();
                SendDeferredExportNotification(notificationDate);
            }
        }

        public void SendNotification()
        {
            if (_settings.ShowWelcomeNotification)
            {
                DateTime notificationDate = GetNotificationDate(_settings.FirstLaunchDate);
                // Set to true before sending, so later calls skip this branch and the export
                // notification appears once.
                if (!_settings.ShowSystemNotification)
                {
                    if (notificationDate.Date <= DateTime.Now.Date)
                    {
                        _settings.ShowSystemNotification = true;
                        NotificationHelper.ClearNotificationHistory();
                        SendSystemNotification();
                    }
                }
            }
        }

        /// <summary>
        /// Запускает таймер, который проверяет уведомления на сервере.
        /// </summary>
        public void StartServerNotificationTimer()
        {
            _requestScheduler.Restart();
        }

        private void SendDeferredExportNotification(DateTime showNotificationData)
        {
            _notificationManager.SendDeferredExportNotification(showNotificationData);
            Analytics.Send(AnalyticsEventsEnum.Ga_Common_Deferrednotificationappearsold, null);
        }

        private void SendWelcomeNotification()
        {
            _notificationManager.SendWelcomeNotification();
            _settings.ShowWelcomeNotification = true;
        }

        private void SendSystemNotification()
        {
            _notificationManager.SendExportNotification();
            Analytics.Send(AnalyticsEventsEnum.Ga_Common_Deferrednotificationappearsold, null);
        }

        private static DateTime GetNotificationDate(DateTime firstLaunchDate)
        {
            // Monday launch: plus 6 is Sunday, then 6 more days gives Saturday, 12 days after
            // launch; Sunday launch: plus 6 is already Saturday, 6 days after.
            return GetNextWeekday(firstLaunchDate.AddDays(6), DayOfWeek.Saturday);
        }

        private static DateTime GetNextWeekday(DateTime start, DayOfWeek day)
        {
            // Adding 7 keeps the operand non-negative; the result is 0 to 6, and 0 when start
            // already falls on day.
            int daysUntil = ((int)day - (int)start.DayOfWeek + 7) % 7;
            return start.AddDays(daysUntil);
        }
    }
}
