using Common.Infrastructure.Interfaces.Dialogs;
using Common.Update.Views;
using System;
using System.Windows;

namespace Common.Update
{
    public class UpdateDialog : IUpdateDialog
    {
        private static UpdateView updateView;

        public event Action<bool> Updated;

        public static void Show(bool isBackgroundMode)
        {
            updateView = new UpdateView();
            updateView.ShowDialog(!isBackgroundMode);
        }

        void IUpdateDialog.Show(bool isAutoCheck)
        {
            Show(isAutoCheck);
        }
    }
}
