/*
 * Opens the web pages dialog to create a web page, upload to an existing one, or preview one, all
 * through one view model that the constructor builds once. Each public entry point passes an album
 * id, optional images and a view model action to ShowWebPageWindowAsync. That method filters the
 * images, checks count limits, hands the result to the view model, publishes a modal-opened event
 * and shows the window modally. The two upload entry points then ask the current portfolio manager
 * to refresh albums in the background when a connection is reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Common.Core.Interfaces;
using Common.Core.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Managers;
using Common.Settings;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using DbCore.Helpers;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Gallery.Managers;
using Luminar.DAM.Gallery.VIewModels;
using Luminar.DAM.Gallery.Views;
using Prism.Events;
using Unity;
using Unity.Extension;
using Common.WebBrowser.Data;

namespace Luminar.DAM.Gallery.Models;

public class WebPagesManager : IWebPagesManager
{
    private readonly IEventAggregator _eventAggregator;
    private readonly MainContainer _mainContainer;
    private readonly IInternetConnectionMonitor _connectionMonitor;
    /// <summary>
    /// Shared by every window this manager opens; each opening refreshes its images through
    /// UpdateImages before the window is shown.
    /// </summary>
    private readonly WebPagesWindowViewModel _webPagesWindowViewModel;

    public WebPagesManager(IPreviewManager previewManager,
                           INavigationManager navigationManager,
                           IDAMSettings settings,
                           IDispatcher dispatcher,
                           IEventAggregator eventAggregator,
                           IWebPagesWebClient webClient,
                           ILicenseChecker licenseChecker,
                           MainContainer mainContainer,
                           IApplicationInfo applicationInfo,
                           IImageWriterWrapper imageWriter,
                           IImageComposerCreator composerCreator,
                           IImageComposerStorage composerStorage,
                           IToolsLocker toolsLocker,
                           IPathsProvider pathsProvider,
                           IWindowService windowService,
                           ISpecialWebHelper specialWebHelper,
                           IInternetConnectionMonitor connectionMonitor,
                           EvderiaAPIHelper evderiaAPIHelper,
                           TokenProvider tokenProvider,
                           IDialogCreator dialogCreator,
                           IExtensionsManager extensionsManager)
    {
        _eventAggregator = eventAggregator;
        _mainContainer = mainContainer;
        _connectionMonitor = connectionMonitor;
        // One priority level per SubPriorityEnum value, so an enum with three values gives both
        // queues three levels.
        int priorityCount = EnumHelper<SubPriorityEnum>.GetValues().Count();
        PriorityQueuedTaskProvider uploadQueuedTasksQueue = new(priorityCount);
        PriorityQueuedTaskProvider exportQueuedTasksQueue = new(priorityCount);

        _webPagesWindowViewModel = new(
            previewManager,
            uploadQueuedTasksQueue,
            exportQueuedTasksQueue,
            navigationManager,
            settings,
            dispatcher,
            eventAggregator,
            webClient,
            licenseChecker,
            mainContainer,
            applicationInfo,
            imageWriter,
            composerCreator,
            composerStorage,
            toolsLocker,
            pathsProvider,
            windowService,
            specialWebHelper,
            connectionMonitor,
            evderiaAPIHelper,
            tokenProvider,
            dialogCreator,
            extensionsManager);
    }

    /// <summary>
    /// Being async void, callers cannot await it. RefreshAlbums runs once the dialog has closed,
    /// and also when a limit check returned early without showing anything.
    /// </summary>
    public async void ShowNewWebPageInfoWindow(string albumId, List<IDAMImageModel> images, string name = "")
    {
        // Wrapped in a lambda because ShowInfoWebPage needs the name, while showAction takes no
        // arguments.
        await ShowWebPageWindowAsync(albumId, images, () => _webPagesWindowViewModel.ShowInfoWebPage(name));
        RefreshAlbums();
    }

    public async void ShowUploadingToExistingWebPageWindow(string albumId, List<IDAMImageModel> images)
    {
        await ShowWebPageWindowAsync(albumId, images, _webPagesWindowViewModel.ShowUploadingWebPage);
        RefreshAlbums();
    }

    /// <summary>
    /// Previews pass no images, so filtering and limit checks are skipped, UpdateImages receives
    /// null, and no album refresh follows.
    /// </summary>
    public void ShowPreviewWebPageWindow(string albumId)
    {
        ShowWebPageWindowAsync(albumId, null, _webPagesWindowViewModel.ShowPreviewWebPage).Await();
    }

    private async Task ShowWebPageWindowAsync(string? albumId, List<IDAMImageModel>? images, Action showAction)
    {
        List<IDAMImageModel>? filteredImages = null;
        if (images is not null)
        {
            // Videos, lost images and images whose path is not accessible are dropped before the
            // limits are checked. For example, 10 selected images that include 2 videos are
            // counted as 8.
            filteredImages = images.Where(image => !image.IsVideo && !image.IsLost && image.GetIsPathAccessible()).ToList();
            (bool canCreateAlbum, int? maxImagesCount) = await _webPagesWindowViewModel.CanCreateAlbumAsync(filteredImages);
            if (!canCreateAlbum)
            {
                // Passes the maximum count returned by the view model so the message can state the
                // limit.
                _webPagesWindowViewModel.ShowImagesCountErrorMessage(albumId, maxImagesCount);
                return;
            }

            // Runs only for an existing album and checks whether the filtered images still fit
            // into that album.
            if (albumId is not null && !_webPagesWindowViewModel.CanAddImageToAlbum(albumId, filteredImages))
            {
                _webPagesWindowViewModel.ShowImagesCountErrorMessage(albumId);
                return;
            }
        }

        // filteredImages is still null here when no images were passed.
        _webPagesWindowViewModel.UpdateImages(albumId, filteredImages);

        // Published before the window is built, so subscribers learn of the modal window before it
        // appears.
        _eventAggregator.GetEvent<ModalWebWindowOpened>().Publish();
        WebPagesWindow webPageWindow = CreateWebPagesWindow();
        // The view model is switched to the requested page after the window exists and before
        // ShowDialog, which blocks until the window closes.
        showAction.Invoke();
        webPageWindow.ShowDialog();
    }

    private WebPagesWindow CreateWebPagesWindow()
    {
        // Owned by the main window, so the dialog stays above it.
        WebPagesWindow webPageWindow = new(_webPagesWindowViewModel, _eventAggregator)
        {
            Owner = System.Windows.Application.Current.MainWindow
        };
        return webPageWindow;
    }

    private void RefreshAlbums()
    {
        if (_connectionMonitor.IsConnected)
        {
            // Fire-and-forget refresh. If the container's current item or its portfolio manager is
            // null, the chain falls back to a completed task, and the default token means the
            // refresh is never cancelled.
            Task.Run(() => _mainContainer?.Current?.PortfolioManager?.RefreshAlbumsAsync(default(CancellationToken)) ?? Task.CompletedTask);
        }
    }
}
