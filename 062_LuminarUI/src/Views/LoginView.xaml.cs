/*
 * Code-behind for a login control whose only logic ends the whole application when its embedded
 * web control asks to close.
 */
using Luminar.UI.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Luminar.UI.Views
{
    /// <summary>
    /// Interaction logic for LoginView.xaml
    /// </summary>
    public partial class LoginView : UserControl
    {
        public LoginView()
        {
            InitializeComponent();
        }

        private void WebControl_CloseRequested(object sender, EventArgs e)
        {
            // Invoke runs the shutdown on this view's UI thread, whichever thread raised the
            // event.
            Dispatcher?.Invoke(() => { Application.Current.Shutdown(); });
        }
    }
}
