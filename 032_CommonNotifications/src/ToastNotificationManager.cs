/*
 * Implements the app's notification interface by asking the factory for toast content and passing
 * it to its own ToastSender. The sender either shows the toast now or schedules it for a given
 * time. No method here throws on a send failure, because ToastSender catches and logs it.
 */
using System;
using Common.Core.Interfaces;
using Microsoft.Toolkit.Uwp.Notifications;

using TranslatorExtension = Common.Localizer.Helpers.TranslatorExtension;

namespace Common.Notifications;

public class ToastNotificationManager : INotificationManager
{
    /// <summary>
    /// Launch argument for toasts built from caller-supplied text. It differs from the Welcome and
    /// Export values the factory uses.
    /// </summary>
    private const string StartupArgs = "ServerNotification";
    private readonly ToastSender _toastSender;
    private readonly INotificationFactory _notificationFactory;

    public ToastNotificationManager(INotificationFactory notificationFactory)
    {
        _notificationFactory = notificationFactory;
        // Created here rather than injected, so each manager owns its sender. ToastSender keeps no
        // state.
        _toastSender = new ToastSender();
    }

    public void SendWelcomeNotification()
    {
        var notificationContent = _notificationFactory.GetWelcomeNotificationContent();
        _toastSender.SendNotification(notificationContent);
    }

    public void SendExportNotification()
    {
        var notificationContent = _notificationFactory.GetExportNotificationContent();
        _toastSender.SendNotification(notificationContent);
    }

    public void SendDeferredExportNotification(DateTime notificationDate)
    {
        var notificationContent = _notificationFactory.GetExportNotificationContent();
        _toastSender.SendDeferredNotification(notificationContent, notificationDate);
    }

    /// <summary>
    /// Unlike the other methods, this one builds the content from the caller's heading and text
    /// rather than a fixed message.
    /// </summary>
    public void SendDeferredNotification(string head, string text, DateTime notificationDate)
    {
        var notificationContent = _notificationFactory.CreateNotification(StartupArgs, head, text);
        _toastSender.SendDeferredNotification(notificationContent, notificationDate);
    }
}
