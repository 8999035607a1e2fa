/*
 * Shows a borderless splash window that can be dragged with the left mouse button. When it is
 * closed, it ends the launch performance measurement and stops its own dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Common.Infrastructure.Logics.Loggers;

namespace LuminarNeo.Splash
{
    public partial class SplashScreenWindow
    {
        public SplashScreenWindow()
        {
            InitializeComponent();
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            LoggersFactory.CreatePerformanceLogger().WriteLogEnd("ApplicationLaunch");

            // Only a dispatcher separate from the application's is shut down, which ends the
            // splash thread's message loop; the application's dispatcher is left running.
            if (Dispatcher != Application.Current?.Dispatcher)
            {
                Dispatcher?.BeginInvokeShutdown(DispatcherPriority.ContextIdle);
            }
        }
    }
}
