/*
 * Entry point: each Show opens a fresh UpdateView, either modal or in background mode, where it
 * appears only if an update is found. It forwards that view's check result to all Updated
 * subscribers.
 */
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Update.Views;
using System;
using System.Windows;

namespace Common.Update
{
    public class UpdateDialog : IUpdateDialog
    {
        /// <summary>
        /// Static, so each Show replaces the previous window reference, and handlers are shared
        /// across all instances.
        /// </summary>
        private static UpdateView updateView;
        private static Action<bool> updated;

        /// <summary>
        /// Raised when a check ends, with whether the program is up to date (no newer version came
        /// back). Every check is heard, the Help menu's through the static Show too.
        /// </summary>
        public event Action<bool> Updated
        {
            add => updated += value;
            remove => updated -= value;
        }

        public static void Show(bool isBackgroundMode)
        {
            updateView = new UpdateView();
            updateView.CheckFinished += isUpdateAvailable => updated?.Invoke(!isUpdateAvailable);
            // In background mode this returns at once after starting the flow; otherwise it blocks
            // until the window closes.
            updateView.ShowDialog(!isBackgroundMode);
        }

        void IUpdateDialog.Show(bool isAutoCheck)
        {
            Show(isAutoCheck);
        }
    }
}
