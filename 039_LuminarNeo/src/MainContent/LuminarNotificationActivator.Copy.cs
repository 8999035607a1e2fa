/*
 * Handles the user's click on a system toast notification through COM activation. It brings the
 * main window to the front on the UI thread. For launch or export toasts, it also sends an
 * analytics event and turns the system-notification setting back on.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Luminar.DAM.Core.Settings;
using Microsoft.Toolkit.Uwp.Notifications;

namespace LuminarNeo.MainContent
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(NotificationActivator.INotificationActivationCallback))]
    [Guid("fa5312d1-0b58-428a-bd93-3b87ef89945d"), ComVisible(true)]
    public class LuminarNotificationActivator : NotificationActivator
    {
        private readonly System.Windows.Threading.Dispatcher _uiDispatcher;
        
        public LuminarNotificationActivator()
        {
            // Captured when the activator is constructed. If no Application exists at that point,
            // this stays null and every activation skips bringing the window forward.
            _uiDispatcher = Application.Current?.Dispatcher;
        }
        
        public override void OnActivated(string invokedArgs, NotificationUserInput userInput, string appUserModelId)
        {
            _uiDispatcher?.BeginInvoke(() =>
            {
                // Only a loaded main window is activated, so a toast clicked during startup brings
                // nothing forward.
                if (Application.Current?.MainWindow != null && Application.Current.MainWindow.IsLoaded)
                {
                    SystemWindows.GlobalActivate(Application.Current.MainWindow);
                }
            });

            // Matching is a case-insensitive substring test, so any argument that contains Launch
            // or Export qualifies.
            if (invokedArgs != null && (invokedArgs.Contains("Launch", StringComparison.OrdinalIgnoreCase)
                                        || invokedArgs.Contains("Export", StringComparison.OrdinalIgnoreCase)))
            {
                Analytics.SendAsync(AnalyticsEventsEnum.TechLuminarFolderShowAppFromToast);
                // The stored settings are loaded before the flag is changed.
                SettingsProvider.DAMSettings.Load();
                SettingsProvider.DAMSettings.ShowSystemNotification = true;
            }
        }
    }
}
