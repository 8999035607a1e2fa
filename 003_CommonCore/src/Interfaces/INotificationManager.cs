/*
 * Sends notifications either now or at a given DateTime; one deferred call takes a heading and
 * text from the caller.
 */
using System;

namespace Common.Core.Interfaces
{
    /// <summary>
    /// Sends the program's desktop notifications.
    /// </summary>
    public interface INotificationManager
    {
        void SendWelcomeNotification();

        void SendExportNotification();

        void SendDeferredExportNotification(DateTime notificationDate);

        void SendDeferredNotification(string head, string text, DateTime notificationDate);
    }
}
