/*
 * Supplies the start-up hooks the base application calls: the container, the main window with its
 * view model, the mutex and paths options, and a splash shown on its own thread. The base awaits
 * the splash, builds everything, shows the main window (which then becomes the splash's owner) and
 * finally asks for the splash to close. The splash stays up at least the animation time. Closing
 * it by hand before that shuts the program down.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Helpers;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Notifications;
using Common.Settings.Application;
using Luminar.DAM.AppBase.Models;
using Luminar.DAM.Core.Logics;
using Luminar.DAM.Infrastructure.Common;
using Luminar.DAM.Infrastructure.Extensions;
using Luminar5.Core.Overlays.Serialization;
using Luminar5.Core.Providers;
using Luminar5.UI.Extensions;
using LuminarNeo.MainContent;
using LuminarNeo.Splash;
using LuminarNeo.ViewModels;
using Prism.Events;
using Unity;

namespace LuminarNeo
{

    public partial class App : ApplicationBase
    {
        /// <summary>
        /// Minimum time in milliseconds that the splash stays up, counted from when it is shown.
        /// </summary>
        private const int AnimationDuration = 3000;
        
        private SplashScreenWindow _splashScreenWindow;
        private MainWindowViewModel _mainViewModel;

        protected override IUnityContainer GetUnityContainer(InjectionModelContext context)
        {
            var container = new UnityContainer();
            container.RegisterMipl();
            container.RegisterAllTypes(context);

            return container;
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            NotificationHelper.Register<LuminarNotificationActivator>("Evderia.LuminarNeo");

            base.OnStartup(sender, e);
        }

        protected override MainWindowBase CreateMainWindow()
        {
            // Kept so that closing the splash can tell the view model that loading has finished.
            _mainViewModel = new MainWindowViewModel();
            return new MainWindow(_mainViewModel, WindowHelper);
        }

        protected override void OnMainWindowShown()
        {
            var mainWindowHandle = new WindowInteropHelper(MainWindow).Handle;
            // The splash belongs to its own thread, so its owner must be set through its
            // dispatcher. Send priority runs this ahead of any queued work there.
            _splashScreenWindow.Dispatcher.Invoke(() =>
            {
                var helper = new WindowInteropHelper(_splashScreenWindow);
                helper.Owner = mainWindowHandle;
            }, DispatcherPriority.Send);
        }

        #region Options

        private const string DamMutexName = "{e6ed9f2d-261a-4e32-990c-b67310bd7317}";

        protected override string GetMutexName()
        {
            return DamMutexName;
        }

        protected override ApplicationIDEnum GetApplicationID()
        {
            return ApplicationIDEnum.DamLuminarNeo;
        }

        protected override string GetSentryLink()
        {
            var link = AppPackageHelper.IsRunningAsPackagedProcess()
                ? "https://PACKAGED_SENTRY_KEY@SENTRY_ORG_ID.ingest.sentry.io/SENTRY_PROJECT_ID"
                : "https://SENTRY_KEY@SENTRY_ORG_ID.ingest.sentry.io/SENTRY_PROJECT_ID";

            return link;
        }

        protected override DAMPathsProvider GetPathsProvider(string applicationName)
        {
            return new L5PathsProvider(applicationName);
        }

        #endregion

        #region Splash screen

        private Stopwatch _watch = new Stopwatch();

        protected override Task ShowSplashWindowAsync()
        {
            var tcs = new TaskCompletionSource<bool>();
            // A separate STA thread with its own dispatcher loop keeps the splash animating while
            // the main thread does the start-up work. As a background thread it does not keep the
            // process alive.
            var w = new Thread(() =>
            {
                _splashScreenWindow = new SplashScreenWindow();

                // The base awaits this task before it sets up the paths and the engine.
                _splashScreenWindow.ContentRendered += (s, e) => tcs.SetResult(true);

                _splashScreenWindow.Closed += OnSplashWindowClosed;
                _splashScreenWindow.Show();
                _watch.Start();

                Dispatcher.Run();
            });

            w.SetApartmentState(ApartmentState.STA);
            w.IsBackground = true;
            w.Start();

            return tcs.Task;
        }

        protected override void CloseSplashScreen(bool isMainWindowShowed)
        {
            // Runs on the splash thread. If 1200 ms have passed, it waits 1800 ms more; at 3500 ms
            // it closes at once.
            _splashScreenWindow?.Dispatcher?.BeginInvoke(new Action(async () =>
            {
                _watch.Stop();
                var timeRemainToPlay = AnimationDuration - (int)_watch.Elapsed.TotalMilliseconds;

                if (timeRemainToPlay > 0)
                {
                    await Task.Delay(timeRemainToPlay);
                }

                // Cleared first so that the Closed handler knows the program closed the splash,
                // not the user.
                _isClosedByUser = false;
                _splashScreenWindow?.Close();
                _splashScreenWindow = null;

                if (isMainWindowShowed)
                {
                    _mainViewModel?.LoadingFinished();
                }
            }));
            
            // Runs right after queuing the close, so the time reported excludes the remaining
            // delay.
            SendTechStartupAnalytics(_watch.Elapsed.TotalSeconds);
        }

        /// <summary>
        /// Stays true until the program closes the splash itself.
        /// </summary>
        private bool _isClosedByUser = true;

        private void OnSplashWindowClosed(object sender, EventArgs e)
        {
            if (_isClosedByUser)
            {
                // The handler runs on the splash thread, so shutdown is sent to the application's
                // own dispatcher.
                Current?.Dispatcher?.Invoke(Shutdown);
            }
        }

        #endregion
    }
}
