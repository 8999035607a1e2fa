/*
 * Code-behind for the splash window: a left-button press drags the window, and closing it ends the
 * ApplicationLaunch performance measurement.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Common.Infrastructure.Logics.Loggers;

namespace LuminarNeo.Splash
{
    public partial class SplashScreenWindow : Window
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

            // When the splash runs on its own dispatcher rather than the application's, that
            // dispatcher is shut down at ContextIdle priority after closing.
            if (Dispatcher != Application.Current?.Dispatcher)
            {
                Dispatcher?.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.ContextIdle);
            }
        }
    }
}
