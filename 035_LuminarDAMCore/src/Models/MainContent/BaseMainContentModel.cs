/*
 * Handles start-up and activation of the main content area. Command-line arguments and deep-link
 * URIs are routed to opening a catalog, a template or assets collection, images, a shop or update
 * window, or a tutorial, and plugin launches are set up here as well. Panel-visibility and
 * load-state events from the shared Prism event aggregator are subscribed in the constructor and
 * re-raised as plain .NET events, so views need not talk to the aggregator. Derived classes supply
 * how template and assets collections are loaded. Deep-link actions that show UI first wait until
 * the main window has loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.Documents;
using Luminar.DAM.Infrastructure.Interfaces;
using Common.Core.DataModels;
using Common.Core.Enums;
using Common.Core.Events.DocumentEvents;
using Common.Core.Events.HistoryEvents;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Events.LicenseEvents;
using Common.Infrastructure.Events.PanelsVisibility;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using static Common.Infrastructure.Logics.EventContainer;
using Common.Infrastructure.Logics.Special;
using Common.Settings;
using Common.Settings.Application;
using Common.Web.Helpers;
using Common.Web.Licensing;
using Prism.Events;
using Unity;

namespace Luminar.DAM.Core.Models.MainContent;

public abstract class BaseMainContentModel
{
    private bool _isDebug;
    /// <summary>
    /// Host name of tutorial deep links. HandleDeepLinksAsync compares it exactly with Uri.Host,
    /// while ShouldLoadSettingsFromArgs looks for it as a substring anywhere in the link.
    /// </summary>
    private const string TutorialDeepLinkHost = "tutorial";

    private readonly MainContainer _container;
    private readonly IPluginManager _pluginManager;
    private readonly IPluginHelper _pluginHelper;
    private readonly IArgumentsProvider _argumentsProvider;
    private readonly IWindowHelper _windowHelper;
    private readonly IDAMPathsProvider _pathsProvider;
    private readonly IAppSettings _appSettings;
    private readonly ILicenseChecker _licenseChecker;
    private readonly IDispatcher _dispatcher;
    private readonly object _syncRoot = new object();

    protected BaseMainContentModel(MainContainer container,
        IDAMPathsProvider pathsProvider,
        IPluginManager pluginManager,
        IPluginHelper pluginHelper,
        IArgumentsProvider argumentsProvider,
        IWindowHelper windowHelper,
        IAppSettings appSettings,
        ILicenseChecker licenseChecker,
        IDispatcher dispatcher)
    {
        _container = container;
        _pluginManager = pluginManager;
        _pluginHelper = pluginHelper;
        _argumentsProvider = argumentsProvider;
        _windowHelper = windowHelper;
        _pathsProvider = pathsProvider;
        _appSettings = appSettings;
        _dispatcher = dispatcher;
        _licenseChecker = licenseChecker;

        // The aggregator comes from the shared EventInstance rather than from a parameter.
        // Properties marked [Dependency] are filled by Unity only after the constructor returns,
        // so neither the constructor nor Init can use them.
        EventAggregator = EventInstance.EventAggregator;
        // Stays true until an EditingEnabledChanged event reports that editing is on.
        IsPreviewLoadState = true;

        Init();
    }

    /// <summary>
    /// Raised when editing is toggled, the image load state changes, history loads or the selected
    /// image changes; it carries no data, so listeners read IsPreviewLoadState or other state
    /// themselves.
    /// </summary>
    public event Action ImageLoadStateChanged;
    public event Action<bool> RightPanelVisibilityChanged;
    public event Action<bool> StripePanelVisibilityChanged;
    public event Action<bool> FiltersPanelVisibilityChanged;
    public event Action<bool> ImageAttributesPanelVisibilityChanged;
    public event Action<bool, bool> LibraryRightPanelVisibilityChanged;
    public event Action<IPropagateExceptionEventArgs<IDAMImageModel>> ImageProcessingOperationFailed;
    public event Action<IPropagateExceptionEventArgs<IDAMImageModel>> ImageLoadFailed;
    public event Action<IPropagateExceptionEventArgs<IDAMImageModel>> HistoryLoadFailed;

    [Dependency]
    public DAMLoader Loader { get; set; }

    [Dependency]
    public ICommonSettings CommonSettings { get; set; }

    [Dependency]
    public OpenImagesModel OpenImagesModel { get; set; }

    [Dependency]
    public Mediators.CommandManagers.DAMMediatorCommandManager CommandManager { get; set; }

    [Dependency]
    public Mediators.CommandManagers.CloudMediatorCommandManager CloudCommandManager { get; set; }

    [Dependency]
    public Mediators.CommandManagers.MaskMediatorCommandManager MaskCommandManager { get; set; }

    [Dependency]
    public Mediators.CommandManagers.ToolsMediatorCommandManager ToolsCommandManager { get; set; }

    /// <summary>
    /// Made with the main content, so the account's Sign Out is bound from the start.
    /// </summary>
    [Dependency]
    public Common.Infrastructure.Interfaces.IAccountManager AccountManager { get; set; }

    [Dependency]
    public IUpdateDialog UpdateDialog { get; init; }

    protected IEventAggregator EventAggregator { get; }

    public bool IsPreviewLoadState { get; private set; }

    protected abstract Task LoadLuminarContainerAsync(string containerPath);

    protected abstract Task LoadTemplateCollectionAsync(string templateCollectionPath);

    protected abstract Task LoadAssetsCollectionAsync(string assetsCollectionPath);

    /// <summary>
    /// Both methods return whatever the loader reports for the remove-and-reload attempt and raise
    /// no events of their own.
    /// </summary>
    public bool RemoveLastStepAndReload(IDAMImageModel model)
    {
        return Loader.TryRemoveCurrentStateAndReload(model);
    }

    public bool RemoveAllImageHistoryAndReload(IDAMImageModel model)
    {
        return Loader.TryClearImageHistoryAndReload(model);
    }

    public async Task CheckAppArgsAsync()
    {
        await CheckAppArgsAsync(_argumentsProvider.Args).FreeContext();
    }

    public async Task CheckAppArgsAsync(IReadOnlyCollection<string> arguments)
    {
        // Deep links are arguments that start with the app's URL id, matched case-insensitively.
        // The query is lazy and is only evaluated if the catalog and collection branches fall
        // through.
        var deepLinks = arguments.Where(x => x.StartsWith(_argumentsProvider.AppUrlId, StringComparison.OrdinalIgnoreCase));

        // An empty argument list, or a launch from a system notification, does nothing at all.
        if (!arguments.Any() || _argumentsProvider.IsLaunchFromSystemNotification())
        {
            return;
        }

        // Only the first argument is checked, against the catalog, then the template collection,
        // then the assets collection extension. For example, if a photo comes first and a catalog
        // file second, no catalog opens and the arguments fall through to the later branches.
        if (HasCatalogPathInArgs(arguments, out var catalogPath))
        {
            await _dispatcher.InvokeAsync(async () => await _container.Current.CatalogOperationsManager.OpenCatalogAsync(catalogPath).KeepContext()).KeepContext();
        }
        else if (HasTemplateCollectionInArgs(arguments, out var templateCollectionPath))
        {
            await _dispatcher.InvokeAsync(async () => await LoadTemplateCollectionAsync(templateCollectionPath).FreeContext()).FreeContext();
        }
        else if (HasAssetsCollectionInArgs(arguments, out var assetsCollectionPath))
        {
            await _dispatcher.InvokeAsync(async () => await LoadAssetsCollectionAsync(assetsCollectionPath).FreeContext()).FreeContext();
        }
        else if (deepLinks.Any() && !_pluginHelper.IsPluginMode)
        {
            await HandleDeepLinksAsync(deepLinks.ToArray());
        }
        else
        {
            // Every argument list that matches none of the branches above, including plain image
            // paths, goes to the plugin manager. TrialChanged is then published with no payload.
            await InitializePlugin(arguments);

            EventAggregator.GetEvent<TrialChanged>().Publish();
        }
    }

    public bool ShouldLoadSettingsFromArgs()
    {
        // Args may be null here, so the null-conditional chain makes the result false instead of
        // throwing.
        var deepLinks = _argumentsProvider.Args?.Where(x => x.StartsWith(_argumentsProvider.AppUrlId, StringComparison.OrdinalIgnoreCase));
        return deepLinks?.Any(link => link.Contains(TutorialDeepLinkHost)) == true;
    }

    private async Task InitializePlugin(IReadOnlyCollection<string> arguments)
    {
        _pluginManager.Initialize(arguments);

        // For the four listed plugin types, no images are opened here; a visibility event carries
        // the extension type and the plugin's image paths instead. Any other extension type opens
        // the arguments as images.
        switch (_pluginHelper.ExtensionType)
        {
            default:
                await TryAddOpenedImages(arguments).KeepContext();
                break;
            case ExtensionType.PhotoshopPlugin:
            case ExtensionType.LightroomPlugin:
            case ExtensionType.OpticalMetamorphosis:
            case ExtensionType.ColorEfex:
                var pluginExtensionVisibilityArgs = new PluginExtensionVisibilityArgs(_pluginHelper.ExtensionType, _pluginHelper.ImagePathsList);
                EventAggregator.GetEvent<PluginExtensionVisibilityChanged>().Publish(pluginExtensionVisibilityArgs);
                break;
        }
    }

    private void Init()
    {
        // These handlers are delivered on the UI thread and held weakly
        // (keepSubscriberReferenceAlive is false), so the subscriptions do not keep this model
        // alive.
        EventAggregator.GetEvent<RightPanelVisibilityChanged>().Subscribe(OnRightPanelVisibilityChanged, ThreadOption.UIThread, false);
        EventAggregator.GetEvent<FilmStripVisibilityChanged>().Subscribe(OnStripePanelVisibilityChanged, ThreadOption.UIThread, false);
        EventAggregator.GetEvent<ImageAttributesPanelVisibilityChanged>().Subscribe(OnImageAttributesPanelVisibilityChanged, ThreadOption.UIThread, false);
        EventAggregator.GetEvent<Common.Infrastructure.Events.PanelsVisibility.LibraryRightPanelVisibilityChanged>().Subscribe(OnLibraryRightPanelVisibilityChanged, ThreadOption.UIThread, false);
        EventAggregator.GetEvent<SelectedImageModelChanged>().Subscribe(OnSelectedImageModelChanged, ThreadOption.UIThread, false);
        EventAggregator.GetEvent<EditingEnabledChanged>().Subscribe(OnEditingEnabledChanged, ThreadOption.UIThread, false);
        EventAggregator.GetEvent<ImageLoadStateChanged>().Subscribe(OnImageLoadStateChanged, ThreadOption.UIThread, false);
        EventAggregator.GetEvent<HistoryLoaded>().Subscribe(OnHistoryLoaded, ThreadOption.UIThread, false);

        // Deep links published at run time use Prism's default publisher-thread delivery with a
        // strong reference.
        EventAggregator.GetEvent<OpenDeeplink>().Subscribe(OnOpenDeepLink);
    }

    private void OnOpenDeepLink(string deeplink)
    {
        // Fire and forget: the publisher returns before the link has been handled.
        HandleDeepLinksAsync(new[] { deeplink }).DontAwait();
    }

    private void OnEditingEnabledChanged(bool isEditEnabled)
    {
        // Preview state is the inverse of editing, so enabling editing sets it to false.
        IsPreviewLoadState = !isEditEnabled;
        ImageLoadStateChanged?.Invoke();
    }

    private void OnImageLoadStateChanged(ImageLoadState state)
    {
        ImageLoadStateChanged?.Invoke();
    }

    private void OnHistoryLoaded()
    {
        ImageLoadStateChanged?.Invoke();
    }

    private void OnSelectedImageModelChanged(SelectedImageChangedParameters parameters)
    {
        ImageLoadStateChanged?.Invoke();
    }

    private void OnRightPanelVisibilityChanged(bool isVisible)
    {
        RightPanelVisibilityChanged?.Invoke(isVisible);
    }

    private void OnStripePanelVisibilityChanged(bool isVisible)
    {
        StripePanelVisibilityChanged?.Invoke(isVisible);
    }

    private void OnImageAttributesPanelVisibilityChanged(bool isVisible)
    {
        ImageAttributesPanelVisibilityChanged?.Invoke(isVisible);
    }

    private void OnLibraryRightPanelVisibilityChanged(LibraryRightPanelVisibilityArgs rightPanelArgs)
    {
        LibraryRightPanelVisibilityChanged?.Invoke(rightPanelArgs.IsVisible, rightPanelArgs.IsAnimated);
    }

    private async Task TryAddOpenedImages(IReadOnlyCollection<string> args)
    {
        await OpenImagesAsync(args).FreeContext();
    }

    /// <summary>
    /// Links are handled one after another. A link that cannot be parsed as a URI is logged and
    /// skipped, and the remaining links still run. Only UriFormatException is caught here;
    /// OpenFileByUriAsync, OpenTutorial and OpenWindow catch their own errors.
    /// </summary>
    private async Task HandleDeepLinksAsync(string[] links)
    {
        foreach (var link in links)
        {
            try
            {
                var uri = new Uri(link);

                if (uri.LocalPath == "edit")
                {
                    await OpenFileByUriAsync(uri);
                }
                else if (uri.Host == "openshop")
                {
                    HandleShopUri(uri);
                }
                else if (uri.Host == "update")
                {
                    // OpenWindow and OpenTutorial are async void, so the loop moves on to the next
                    // link before the window or tutorial actually opens.
                    OpenWindow(ShowUpdateWindow, AnalyticsEventsEnum.AppV1UpdateShownSettings);
                }
                else if (uri.Host == TutorialDeepLinkHost)
                {
                    OpenTutorial(uri);
                }
                else
                {
                    // A link matching none of the known forms only waits for the main window to
                    // load.
                    await WaitForMainWindowLoadedAsync();
                }
            }
            catch (UriFormatException e)
            {
                Log.Warning("Couldn't create Uri from arg: " + link, e);
            }
        }
    }

    private void HandleShopUri(Uri uri)
    {
        // The path after the host picks the shop. Both an empty path and "/" mean the extensions
        // shop, and an unknown path does nothing. Only the root case sends an analytics event.
        switch (uri.LocalPath)
        {
            case "" or "/":
                OpenWindow(() => EventAggregator.GetEvent<ShowExtensionsShop>().Publish(false), AnalyticsEventsEnum.LUM_164);
                break;
            case "/marketplace":
                OpenWindow(() => EventAggregator.GetEvent<ShowMarketplaceShop>().Publish(null));
                break;
            case "/membership":
                OpenWindow(() => EventAggregator.GetEvent<ShowExtensionsShop>().Publish(true));
                break;
            case "/upgrade":
                OpenWindow(() => EventAggregator.GetEvent<ShowUpgradeShop>().Publish());
                break;
        }
    }

    private void ShowUpdateWindow()
    {
        _dispatcher.Invoke(() => UpdateDialog.Show(true));
    }

    private async Task OpenFileByUriAsync(Uri uri)
    {
        try
        {
            // The query carries an InputToken, which is redeemed for a shared file whose path is
            // then opened like any imported image. Any failure along the way is only logged as a
            // warning.
            var decoder = new Windows.Foundation.WwwFormUrlDecoder(uri.Query);
            var inputToken = decoder.GetFirstValueByName("InputToken");

            var sharedFile = await Windows.ApplicationModel.DataTransfer.SharedStorageAccessManager
                .RedeemTokenForFileAsync(inputToken);

            var filesPaths = new List<string>() { sharedFile.Path };
            var imageModels = await OpenImagesModel.OpenImagesAsync(filesPaths).FreeContext();

            if (imageModels.HasItems())
            {
                OpenImagesModel.NavigateToPresets();
                // The analytics count is fixed at one because exactly one file is redeemed.
                Analytics.Send(AnalyticsEventsEnum.ImagesImported, 1);
            }
        }
        catch (Exception e)
        {
            Log.Warning("Couldn't open image from protocol activation", e);
        }
    }

    private async void OpenTutorial(Uri uri)
    {
        // Waits for the main window before doing any parsing, so the tutorial opens into a loaded
        // UI.
        await WaitForMainWindowLoadedAsync();

        try
        {
            var query = System.Web.HttpUtility.ParseQueryString(uri.Query);
            var idStr = query["id"];
            int? id = null;
            // Id and hintId are both optional, and a missing or non-integer value becomes null.
            // For example, ?id=3&hintId=x gives id 3 and hintId null.
            if (!string.IsNullOrEmpty(idStr) && int.TryParse(idStr, out var idInt))
            {
                id = idInt;
            }

            int? hintId = null;
            var hintIdStr = query["hintId"];
            if (!string.IsNullOrEmpty(hintIdStr) && int.TryParse(hintIdStr, out var hintIdInt))
            {
                hintId = hintIdInt;
            }

            await OpenImagesModel.OpenTutorialImageAsync(id, hintId);
        }
        catch (Exception ex)
        {
            Log.Error("Couldn't open tutorial image. " + ex.Message);
        }
    }

    /// <summary>
    /// This method is async void, so callers return at once, and exceptions are caught and logged
    /// here because nothing awaits them. The action and its analytics event run only after the main
    /// window has loaded and only if the license checker reports a signed-in user; otherwise the
    /// request is dropped without notice.
    /// </summary>
    private async void OpenWindow(Action openWindowAction, AnalyticsEventsEnum? analyticsEvent = null)
    {
        try
        {
            await WaitForMainWindowLoadedAsync();

            if (!_licenseChecker.IsLoggedIn)
            {
                return;
            }

            openWindowAction?.Invoke();

            if (analyticsEvent.HasValue)
            {
                Analytics.Send(analyticsEvent.Value);
            }
        }
        catch (Exception e)
        {
            Log.Error(e);
        }
    }

    /// <summary>
    /// Checks IsLoaded on the UI thread and completes at once if the window is already loaded;
    /// otherwise it completes on the first Loaded event. The synchronous Invoke means the task is
    /// either complete or wired to the event by the time it is returned.
    /// </summary>
    private Task WaitForMainWindowLoadedAsync()
    {
        var taskCompletionSource = new TaskCompletionSource<bool>();

        _dispatcher.Invoke(() =>
        {
            var mainWindow = System.Windows.Application.Current.MainWindow;
            if (mainWindow.IsLoaded)
            {
                taskCompletionSource.SetResult(true);
            }
            else
            {
                System.Windows.RoutedEventHandler onLoaded = null;
                onLoaded = (_, _) =>
                {
                    // The handler removes itself, so it completes the task only once and the
                    // window no longer holds a reference to it.
                    mainWindow.Loaded -= onLoaded;
                    taskCompletionSource.SetResult(true);
                };
                mainWindow.Loaded += onLoaded;
            }
        });

        return taskCompletionSource.Task;
    }

    private async Task OpenImagesAsync(IReadOnlyCollection<string> args)
    {
        var importError = ImportErrorType.NoError;

        List<string> paths;
        // In plugin mode the arguments are ignored, and only the plugin's original image path goes
        // through the blacklist filter.
        if (_pluginHelper.IsPluginMode)
        {
            paths = _container.Current.BlackListManager.GetFilteredImagePathsForPlugin(new[] { _pluginManager.OriginalImagePath });
        }
        else
        {
            var blackListResult = _container.Current.BlackListManager.GetFilteredImagePaths(args);
            // Item1 holds the accepted files and Item2 the import error, if any.
            paths = blackListResult.Item1.Select(f => f.FullName).ToList();
            importError = blackListResult.Item2;
        }

        // An import error is shown instead of opening anything. An empty filtered list with no
        // error does nothing.
        if (importError != ImportErrorType.NoError)
        {
            OpenImagesModel.ShowError(importError, string.Empty);
        }
        else if (paths.HasItems())
        {
            var imageModels = await OpenImagesModel.OpenImagesAsync(paths).FreeContext();

            if (imageModels.HasItems())
            {
                OpenImagesModel.NavigateToPresets();
                // The count is of filtered paths, not of the images that actually opened.
                Analytics.Send(AnalyticsEventsEnum.ImagesImported, paths.Count);
            }
            else
            {
                // If nothing opened, a plugin-mode process is ended. ExitApplicationInPlugin reads
                // the plugin manager's mode flag rather than the plugin helper's flag used above.
                ExitApplicationInPlugin();
            }
        }
    }

    private void ExitApplicationInPlugin()
    {
        if (_pluginManager.IsPluginMode)
        {
            ApplicationHelper.ForceExit();
        }
    }

    /// <summary>
    /// Compares the first argument's extension exactly, case included, with the catalog extension.
    /// Path.GetExtension returns null for a null argument, so an empty list yields false. When the
    /// result is false, the out value is an empty string.
    /// </summary>
    private bool HasCatalogPathInArgs(IReadOnlyCollection<string> args, out string catalogPath)
    {
        var potentialPath = args.FirstOrDefault();
        if (Path.GetExtension(potentialPath) == _pathsProvider.DefaultDbExtension)
        {
            catalogPath = potentialPath;
            return true;
        }

        catalogPath = string.Empty;
        return false;
    }

    private bool HasTemplateCollectionInArgs(IReadOnlyCollection<string> args, out string templateCollectionPath)
    {
        var templateCollectionExtension = _appSettings.TemplateCollectionExtension;
        return HasExtensionInArgs(args, templateCollectionExtension, out templateCollectionPath);
    }

    private bool HasAssetsCollectionInArgs(IReadOnlyCollection<string> args, out string assetsCollectionPath)
    {
        var assetsCollectionExtension = _appSettings.AssetsCollectionExtension;
        return HasExtensionInArgs(args, assetsCollectionExtension, out assetsCollectionPath);
    }

    /// <summary>
    /// Follows the same first-argument, case-sensitive rule as the catalog check, but for any given
    /// extension.
    /// </summary>
    private static bool HasExtensionInArgs(IReadOnlyCollection<string> args, string extension, out string resultPath)
    {
        var potentialPath = args.FirstOrDefault();
        if (Path.GetExtension(potentialPath) == extension)
        {
            resultPath = potentialPath;
            return true;
        }

        resultPath = string.Empty;
        return false;
    }

    private static void LogPropagatedException(Exception error)
    {
        // Logs the exception's full ToString text, which includes its stack trace.
        Log.Error($"{error}");
    }
}
