using Common.Update.Views;
using System.Windows;

namespace Common.Update
{
    public static class UpdateDialog
    {
        private static UpdateView updateView;

        public static void Show(bool isBackgroundMode)
        {
            updateView = new UpdateView();
            updateView.ShowDialog(!isBackgroundMode);
        }
    }
}
