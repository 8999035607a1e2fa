/*
 * Declares the toast contents the app can build: two fixed messages and one general builder taking
 * a launch argument, heading and body.
 */
using Microsoft.Toolkit.Uwp.Notifications;

namespace Common.Notifications;

public interface INotificationFactory
{
    ToastContent GetWelcomeNotificationContent();
    ToastContent GetExportNotificationContent();
    ToastContent CreateNotification(string startupArgs, string head, string text);
}
