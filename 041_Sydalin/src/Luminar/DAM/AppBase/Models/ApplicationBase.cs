using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Migration;
using Common.Infrastructure.Logics.Loggers;
using Common.Plugin;
using Common.Settings.Application;
using Common.Settings.Trace;
using Common.UI.Helpers;
using Common.Web.Helpers.Hardware;
using Luminar.DAM.Helpers;
using Luminar.DAM.Infrastructure.Common;
using Sentry;
using Unity;
using Common.Infrastructure.Logics;

namespace Luminar.DAM.AppBase.Models;

/// <summary>
/// The program's start: one instance through the named mutex, the splash, the paths, the image
/// engine, the container, the migration from the previous version, the desktop notifications, then
/// the main window; on exit the engine is torn down. Crashes go to Sentry at the program's link.
/// </summary>
public abstract class ApplicationBase : Application
{
    private readonly AppInitializerModel _appInitializer = new AppInitializerModel();
    protected readonly HardwareHelper _hardwareHelper = new HardwareHelper();

    private Mutex _instanceMutex;
    private IDisposable _sentry;
    private DAMPathsProvider _pathsProvider;
    // Kept here: the window holds its message hook only weakly.
    private DAMWindowHelper _activationHelper;

    protected Version AppVersion => GetType().Assembly.GetName().Version;

    protected WindowBaseHelper WindowHelper { get; } = new WindowBaseHelper();

    /// <summary>
    /// Builds the program's container from the context; the start then makes it IOContainer's.
    /// </summary>
    protected abstract IUnityContainer GetUnityContainer(InjectionModelContext context);

    protected abstract MainWindowBase CreateMainWindow();

    protected abstract string GetMutexName();

    protected abstract ApplicationIDEnum GetApplicationID();

    protected abstract string GetSentryLink();

    protected abstract DAMPathsProvider GetPathsProvider(string applicationName);

    /// <summary>
    /// Completes once the splash is on screen.
    /// </summary>
    protected abstract Task ShowSplashWindowAsync();

    protected abstract void CloseSplashScreen(bool isMainWindowShowed);

    protected virtual void OnMainWindowShown()
    {
    }

    protected virtual async void OnStartup(object sender, StartupEventArgs e)
    {
        _instanceMutex = new Mutex(true, GetMutexName(), out var isFirstInstance);
        if (!isFirstInstance)
        {
            // The running instance's window helper brings its window to the front.
            NativeMethods.PostActivateWindowMessage();
            _instanceMutex.Dispose();
            _instanceMutex = null;
            Shutdown();
            return;
        }

        _sentry = SentrySdk.Init(options =>
        {
            options.Dsn = GetSentryLink();
            options.Release = AppVersion?.ToString();
        });
        DispatcherUnhandledException += OnDispatcherUnhandledException;

        var isMainWindowShowed = false;
        try
        {
            await ShowSplashWindowAsync();

            _pathsProvider = GetPathsProvider(ResourceAssembly.GetName().Name);
            // The cache is cleaned before the engine starts; a running engine keeps it.
            _appInitializer.CleanCache(_pathsProvider);
            _appInitializer.InitMipl(_pathsProvider, GetApplicationID(), CaptureSentryMessage);

            // A host program that starts the program as its plug-in names itself and its image on
            // the command line, which the plug-in manager reads before the container is built.
            var arguments = Environment.GetCommandLineArgs().Skip(1).ToList();
            PluginManager.Instance.Initialize(arguments);
            var container = GetUnityContainer(new InjectionModelContext
            {
                PathsProvider = _pathsProvider,
                EventAggregator = EventContainer.EventInstance.EventAggregator,
                Dispatcher = new ApplicationDispatcher(Dispatcher),
                WindowHelper = WindowHelper,
                ArgsProvider = new ArgumentsProvider(arguments, ResourceAssembly.GetName().Name.ToLowerInvariant() + "://"),
                DebugSettings = new DebugSettingsProvider(),
                IsPlugin = PluginManager.Instance.IsPluginMode,
                CurrentPlugin = PluginManager.Instance.CurrentPlugin,
                PluginHelper = PluginHelper.Instance,
            });
            IOContainer.Instance = container;

            var migrator = container.Resolve<IMigrator>();
            migrator.MigrateSettings();
            migrator.MigrateResources();
            var migrationResult = await migrator.MigrateInitialCatalogAsync();

            // While the first launch still holds: the welcome and the later reminder, the reminder
            // once its day has come, then the server's notifications.
            var notification = container.Resolve<LuminarNotification>();
            notification.SendSystemNotificationFirstLaunch();
            notification.SendNotification();
            notification.StartServerNotificationTimer();

            var mainWindow = CreateMainWindow();
            _activationHelper = new DAMWindowHelper(mainWindow);
            MainWindow = mainWindow;
            mainWindow.Show();
            isMainWindowShowed = true;
            OnMainWindowShown();

            await mainWindow.ViewModel.InitializeAsync(migrationResult, container);
        }
        catch (Exception ex)
        {
            Log.Fatal(ex);
            SentrySdk.CaptureException(ex);
        }

        CloseSplashScreen(isMainWindowShowed);

        if (!isMainWindowShowed)
        {
            Shutdown();
        }
    }

    protected virtual void OnExit(object sender, ExitEventArgs e)
    {
        _appInitializer.MiplTearDown();

        _sentry?.Dispose();
        _instanceMutex?.ReleaseMutex();
        _instanceMutex?.Dispose();
    }

    /// <summary>
    /// Reports the critical error the previous run left in its error file, once.
    /// </summary>
    protected void CheckCriticalErrors()
    {
        ReportErrorFile(_pathsProvider?.GetCriticalErrorFilePath(), "The previous run ended with a critical error");
    }

    /// <summary>
    /// Reports the error the installer left in its error file, once.
    /// </summary>
    protected void CheckInstallerError()
    {
        ReportErrorFile(_pathsProvider?.GetInstallerErrorFilePath(), "The installer reported an error");
    }

    private static void ReportErrorFile(string path, string title)
    {
        if (path == null || !File.Exists(path))
        {
            return;
        }

        try
        {
            var message = $"{title}: {File.ReadAllText(path)}";
            Log.Error(message);
            SentrySdk.CaptureMessage(message, SentryLevel.Error);
            File.Delete(path);
        }
        catch (Exception ex)
        {
            Log.Warning(ex);
        }
    }

    /// <summary>
    /// The image engine's reports: the level counts as Sentry's (0 debug to 4 fatal).
    /// </summary>
    private static void CaptureSentryMessage(string message, int level, string category)
    {
        SentrySdk.CaptureMessage(message, scope => scope.SetTag("category", category ?? string.Empty), (SentryLevel)level);
    }

    private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        Log.Fatal(e.Exception);
        SentrySdk.CaptureException(e.Exception);
    }
}
