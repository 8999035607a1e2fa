/*
 * Sets up the application: it builds the dependency container, registers a notification activator,
 * creates the main window and runs a splash window on a separate UI thread. The task returned by
 * the splash method completes once the splash content has rendered. When the main window appears,
 * the splash window is made owned by it. Closing the splash waits until the animation duration has
 * passed, then tells the view model that loading has finished. A stopwatch shared by both threads
 * times the splash and feeds startup analytics.
 */
using Common.Infrastructure.Enums;
using Common.Infrastructure.Helpers;
using Common.Notifications;
using Common.Settings.Application;
using Luminar.DAM.AppBase.Models;
using Luminar.DAM.AppBase.Notifications;
using Luminar.DAM.Infrastructure.Common;
using Luminar5.Core.Extensions;
using Luminar5.UI.Extensions;
using LuminarNeo.Splash;
using LuminarNeo.ViewModels;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Unity;

namespace LuminarNeo
{
    public partial class App : ApplicationBase
    {
        /// <summary>
        /// Minimum time in milliseconds the splash stays visible after it is shown, and
        /// CloseSplashScreen waits out whatever remains.
        /// </summary>
        private const int AnimationDuration = 3000;

        private SplashScreenWindow _splashScreenWindow;
        /// <summary>
        /// Stays true until CloseSplashScreen closes the splash itself, so any other close of the
        /// splash window shuts the application down.
        /// </summary>
        private bool _isClosedByUser = true;
        private MainWindowViewModel _mainViewModel;
        /// <summary>
        /// Started on the splash thread right after Show, stopped on that thread when closing, and
        /// read from the calling thread for analytics.
        /// </summary>
        private Stopwatch _watch = new Stopwatch();

        private const string DamMutexName = "{e6ed9f2d-261a-4e32-990c-b67310bd7317}";

        #region Overridden Methods

        protected override IUnityContainer GetUnityContainer(InjectionModelContext context)
        {
            IUnityContainer unityContainerRegister = new UnityContainer();
            unityContainerRegister.RegisterMipl();
            unityContainerRegister.RegisterAllTypes(context);
            return unityContainerRegister;
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            // Registers the activator before the base startup runs.
            NotificationHelper.Register<MainContent.LuminarNotificationActivator>("Evderia.LuminarNeo");
            base.OnStartup(sender, e);
        }

        protected override MainWindowBase CreateMainWindow()
        {
            _mainViewModel = new MainWindowViewModel();
            return new MainWindow(_mainViewModel, WindowHelper);
        }

        protected override void OnMainWindowShown()
        {
            IntPtr mainWindowHandle = new WindowInteropHelper(MainWindow).Handle;
            // The splash window belongs to its own dispatcher thread, so its owner is set there,
            // and Send priority runs this ahead of queued work.
            _splashScreenWindow.Dispatcher.Invoke(() =>
            {
                new WindowInteropHelper(_splashScreenWindow).Owner = mainWindowHandle;
            }, priority: System.Windows.Threading.DispatcherPriority.Send);
        }

        protected override string GetMutexName()
        {
            return DamMutexName;
        }

        protected override ApplicationIDEnum GetApplicationID()
        {
            return ApplicationIDEnum.LuminarNeo;
        }

        protected override string GetSentryLink()
        {
            // Packaged and unpackaged installs report errors to different endpoints.
            if (AppPackageHelper.IsRunningAsPackagedProcess())
            {
                return "https://YOUR_PACKAGED_SENTRY_KEY@o0.ingest.sentry.io/0";
            }
            else
            {
                return "https://YOUR_SENTRY_KEY@o0.ingest.sentry.io/0";
            }
        }

        protected override DAMPathsProvider GetPathsProvider(string applicationName)
        {
            return new Luminar5.Core.Providers.L5PathsProvider(applicationName);
        }

        protected override Task ShowSplashWindowAsync()
        {
            var tcs = new TaskCompletionSource<bool>();

            // The splash gets its own STA thread and dispatcher loop, so it keeps rendering while
            // the main thread builds the main window.
            var splashThread = new Thread(() =>
             {
                 _splashScreenWindow = new SplashScreenWindow();
                 _splashScreenWindow.ContentRendered += (s, e) =>
                 {
                     // The returned task completes when the splash content first renders.
                     tcs.SetResult(true);
                 };
                 _splashScreenWindow.Closed += OnSplashWindowClosed;

                 _splashScreenWindow.Show();

                 _watch.Start();

                 // Start the Dispatcher Processing
                 System.Windows.Threading.Dispatcher.Run();
             });
            splashThread.SetApartmentState(ApartmentState.STA);
            // Marked as background so this thread does not keep the process alive once the main
            // thread exits.
            splashThread.IsBackground = true;
            splashThread.Start();

            return tcs.Task;
        }

        protected override void CloseSplashScreen(bool isMainWindowShowed)
        {
            _splashScreenWindow?.Dispatcher?.BeginInvoke(new Action(async () =>
            {
                _watch.Stop();
                // If the splash was shown 1200 ms ago, delay is 1800 ms; if 3500 ms have passed,
                // delay is negative and there is no wait.
                var delay = AnimationDuration - (int)_watch.Elapsed.TotalMilliseconds;

                if (delay > 0)
                {
                    await Task.Delay(delay);
                }

                // Cleared before Close so that OnSplashWindowClosed does not treat this close as a
                // user action.
                _isClosedByUser = false;
                _splashScreenWindow?.Close();
                _splashScreenWindow = null;
                if (isMainWindowShowed)
                {
                    _mainViewModel?.LoadingFinished();
                }
            }));

            // The close is only queued, so these checks run at once, and the elapsed time may be
            // read while the stopwatch is still running.
            if (isMainWindowShowed)
            {
                CheckCriticalErrors();
                CheckInstallerError();

                var hardwareConfiguration = _hardwareHelper.GetHardwareConfiguration();
                _mainViewModel?.SendTechStartupAnalytics(_watch.Elapsed.TotalSeconds, AppVersion, hardwareConfiguration);
            }
        }

        private void OnSplashWindowClosed(object sender, EventArgs e)
        {
            if (_isClosedByUser)
            {
                // This handler runs on the splash thread, so the shutdown is marshalled to the
                // application dispatcher.
                System.Windows.Application.Current?.Dispatcher?.Invoke(Shutdown);
            }
        }

        #endregion Overridden Methods
    }
}
