/*
 * Wraps the compat notification manager for registering activation and for clearing scheduled
 * toasts. Each method logs any exception instead of throwing it.
 */
using System;
using Common.Infrastructure.Logics.Loggers;
using Microsoft.Toolkit.Uwp.Notifications;

namespace Common.Notifications;

public static class NotificationHelper
{
    /// <summary>
    /// Register your activator and the notification manager for action handling
    /// </summary>
    public static void Register<T>(string appUserModeliId) where T : NotificationActivator, new()
    {
        try
        {
            // Registers the app identity and COM server for T first, then T as the activator, so
            // toast activations reach T.
            DesktopNotificationManagerCompat.RegisterAumidAndComServer<T>(appUserModeliId);
            DesktopNotificationManagerCompat.RegisterActivator<T>();
        }
        catch (Exception e)
        {
            Log.Error(e);
        }
    }

    public static void ClearNotificationHistory()
    {
        try
        {
            var notifier = DesktopNotificationManagerCompat.CreateToastNotifier();

            // Removes only toasts still waiting in the schedule, such as those added by
            // SendDeferredNotification. Toasts already shown are not touched.
            foreach (var notification in notifier.GetScheduledToastNotifications())
            {
                notifier.RemoveFromSchedule(notification);
            }
        }
        catch (Exception e)
        {
            Log.Error(e);
        }
    }
}
