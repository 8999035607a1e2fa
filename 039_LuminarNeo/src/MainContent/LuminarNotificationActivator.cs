/*
 * COM-visible activator that handles clicks on toast notifications. It queues a call on the UI
 * dispatcher, captured at construction, to bring the main window to the front if it is loaded.
 * When the activation arguments contain Launch or Export, ignoring case, it also sends an
 * analytics event, reloads the DAM settings and turns ShowSystemNotification on.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Luminar.DAM.Core.Settings;
using Microsoft.Toolkit.Uwp.Notifications;

namespace LuminarNeo.MainContent
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(NotificationActivator.INotificationActivationCallback))]
    [Guid("fa5312d1-0b58-428a-bd93-3b87ef89945d")]
    [ComVisible(true)]
    public class LuminarNotificationActivator : NotificationActivator
    {
        /// <summary>
        /// Null if no Application existed at construction, in which case window activation is
        /// skipped.
        /// </summary>
        private readonly Dispatcher _uiDispatcher;

        public LuminarNotificationActivator()
        {
            _uiDispatcher = Application.Current?.Dispatcher;
        }

        public override void OnActivated(string invokedArgs, NotificationUserInput userInput, string appUserModelId)
        {
            // BeginInvoke queues the window work without waiting, so the settings update below may
            // run before it.
            _uiDispatcher?.BeginInvoke(delegate
            {
                // Only a main window that is already loaded is brought forward.
                if (Application.Current?.MainWindow != null && Application.Current.MainWindow.IsLoaded)
                {
                    SystemWindows.GlobalActivate(Application.Current.MainWindow);
                }
            });
            if (invokedArgs != null && (invokedArgs.Contains("Launch", System.StringComparison.OrdinalIgnoreCase) || invokedArgs.Contains("Export", System.StringComparison.OrdinalIgnoreCase)))
            {
                Analytics.SendAsync(AnalyticsEventsEnum.ImportProcessCompletionUnavailable, null);
                // Load runs before the assignment so the flag is set on freshly read settings.
                SettingsProvider.DAMSettings.Load();
                SettingsProvider.DAMSettings.ShowSystemNotification = true;
            }
        }
    }
}
