/*
 * Turns toolkit ToastContent into a Windows XML document, then shows it at once or adds it to the
 * notifier's schedule. It logs the launch argument on success and the exception type on any
 * failure.
 */
using System;
using Common.Infrastructure.Logics.Loggers;
using Microsoft.Toolkit.Uwp.Notifications;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

namespace Common.Notifications;

internal class ToastSender
{
    internal void SendNotification(ToastContent toastContent)
    {
        try
        {
            var toast = new ToastNotification(CreateToastContent(toastContent));

            var notifier = DesktopNotificationManagerCompat.CreateToastNotifier();
            notifier.Show(toast);

            Log.Info($"Show \"{toastContent.Launch}\" notification ");
        }
        catch (Exception e)
        {
            LogError(e);
        }
    }

    internal void SendDeferredNotification(ToastContent toastContent, DateTime notificationDate)
    {
        try
        {
            var content = CreateToastContent(toastContent);
            var notifier = DesktopNotificationManagerCompat.CreateToastNotifier();

            // Windows delivers the toast at notificationDate. A failure here, like any earlier in
            // this block, is logged rather than thrown.
            var scheduledToast = new ScheduledToastNotification(content, notificationDate);
            notifier.AddToSchedule(scheduledToast);

            Log.Info($"Notification \"{toastContent.Launch}\" scheduled on: {notificationDate}");
        }
        catch (Exception e)
        {
            LogError(e);
        }
    }

    /// <summary>
    /// Serializes the toolkit object to an XML string and parses it into the WinRT XmlDocument that
    /// both toast classes require.
    /// </summary>
    private static XmlDocument CreateToastContent(ToastContent toastContent)
    {
        var toastXml = new XmlDocument();
        toastXml.LoadXml(toastContent.GetContent());
        return toastXml;
    }

    /// <summary>
    /// Records only the exception type, reporting every failure as unsupported notifications.
    /// </summary>
    private static void LogError(Exception exception) => Log.Error($"Notification is not supported. Exception type - {exception.GetType()}");
}
