using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels.Dialogs;
using Common.Infrastructure.Enums.Dialogs;
using Common.Core.Interfaces;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics.Loggers;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Export;
using Luminar.DAM.Core.Settings;
using Prism.Events;

namespace Luminar.DAM.Gallery.VIewModels;

/// <summary>
/// The web pages window's state: the album and the photos it publishes and the page it shows.
/// Web pages (Spaces) are open to a user with the Spaces extension or the ecosystem licence; the
/// album's photos go to the user's portfolio albums.
/// </summary>
public class WebPagesWindowViewModel : ObservableItem
{
    private readonly IDialogCreator _dialogCreator;
    private readonly ILicenseChecker _licenseChecker;
    private readonly IExtensionsManager _extensionsManager;
    private readonly MainContainer _mainContainer;
    private readonly IPreviewManager _previewManager;
    private readonly PriorityQueuedTaskProvider _uploadQueuedTasksQueue;
    private readonly PriorityQueuedTaskProvider _exportQueuedTasksQueue;
    private readonly INavigationManager _navigationManager;
    private readonly IDAMSettings _settings;
    private readonly IDispatcher _dispatcher;
    private readonly IEventAggregator _eventAggregator;
    private readonly IWebPagesWebClient _webClient;
    private readonly ISpecialWebHelper _specialWebHelper;
    private readonly IInternetConnectionMonitor _connectionMonitor;
    private readonly EvderiaAPIHelper _evderiaAPIHelper;
    private readonly TokenProvider _tokenProvider;
    private readonly WebPagesShareModel _shareModel;
    private PublishWebPageViewModel _publishViewModel;
    private UploadWebPageViewModel _uploadViewModel;

    private WebPageKind _currentPage;
    private string _name;
    private string _albumId;
    private List<IDAMImageModel> _images;

    public WebPagesWindowViewModel(IPreviewManager previewManager,
                                   PriorityQueuedTaskProvider uploadQueuedTasksQueue,
                                   PriorityQueuedTaskProvider exportQueuedTasksQueue,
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
        _licenseChecker = licenseChecker;
        _mainContainer = mainContainer;
        _dialogCreator = dialogCreator;
        _extensionsManager = extensionsManager;
        _previewManager = previewManager;
        _uploadQueuedTasksQueue = uploadQueuedTasksQueue;
        _exportQueuedTasksQueue = exportQueuedTasksQueue;
        _navigationManager = navigationManager;
        _settings = settings;
        _dispatcher = dispatcher;
        _eventAggregator = eventAggregator;
        _webClient = webClient;
        _specialWebHelper = specialWebHelper;
        _connectionMonitor = connectionMonitor;
        _evderiaAPIHelper = evderiaAPIHelper;
        _tokenProvider = tokenProvider;
        _shareModel = new WebPagesShareModel(mainContainer, applicationInfo, imageWriter, composerCreator,
            composerStorage, toolsLocker, pathsProvider as Luminar.DAM.Infrastructure.Interfaces.IDAMPathsProvider);
    }

    /// <summary> Asks the window to close (the last photo was removed, or the upload ended). </summary>
    public event Action CloseRequested;

    /// <summary> The new page's photos, title and publish command. </summary>
    public PublishWebPageViewModel PublishViewModel
    {
        get => _publishViewModel;
        private set => SetProperty(ref _publishViewModel, value);
    }

    /// <summary> The upload of the photos and then the published page. </summary>
    public UploadWebPageViewModel UploadViewModel
    {
        get => _uploadViewModel;
        private set => SetProperty(ref _uploadViewModel, value);
    }

    public WebPageKind CurrentPage
    {
        get => _currentPage;
        private set => SetProperty(ref _currentPage, value);
    }

    /// <summary> The new web page's name. </summary>
    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }

    /// <summary> The portfolio album of the page; null for a page not created yet. </summary>
    public string AlbumId => _albumId;

    /// <summary> The photos to publish; null for a preview. </summary>
    public List<IDAMImageModel> Images => _images;

    public void UpdateImages(string albumId, List<IDAMImageModel> images)
    {
        _albumId = albumId;
        _images = images;
        RaisePropertyChanged(nameof(AlbumId));
        RaisePropertyChanged(nameof(Images));
    }

    public void ShowInfoWebPage(string name)
    {
        Name = name;
        var publishViewModel = new PublishWebPageViewModel(_images ?? new List<IDAMImageModel>(), _previewManager,
            _uploadQueuedTasksQueue, _exportQueuedTasksQueue, _navigationManager, _settings, _dispatcher, _eventAggregator, name);
        // Publishing makes the new page's album under its title and uploads the photos left on the
        // page, in the page's order, into it.
        publishViewModel.StartUploading += () =>
        {
            Name = publishViewModel.PageTitle;
            CreateAlbumAndUploadAsync(publishViewModel.Images.Select(x => x.Image).ToList()).DontAwaitLogError();
        };
        publishViewModel.RaiseClosing += () => CloseRequested?.Invoke();
        PublishViewModel = publishViewModel;
        CurrentPage = WebPageKind.Info;
    }

    /// <summary>
    /// The album is made in the user's portfolio, with the user as its author, before the upload
    /// into it starts; when the portfolio refuses, the window says so and closes.
    /// </summary>
    private async Task CreateAlbumAndUploadAsync(List<IDAMImageModel> images)
    {
        try
        {
            var album = await _mainContainer.Current.PortfolioManager.CreateNewAlbumAsync(Name, _licenseChecker.GetUserName());
            _albumId = album.AlbumId;
        }
        catch (Exception ex)
        {
            Log.Error("Error creating the web page's portfolio album", ex);
            _dialogCreator.CustomMessageBox.ShowDialog(new MessageBoxInfo("Photos weren't published".Translate(),
                "The Space could not be created.".Translate(), CustomMessageBoxButton.None));
            CloseRequested?.Invoke();
            return;
        }

        RaisePropertyChanged(nameof(AlbumId));
        StartUpload(images, isExistingSpace: false);
    }

    public void ShowUploadingWebPage() => StartUpload(_images ?? new List<IDAMImageModel>(), isExistingSpace: true);

    /// <summary>
    /// Shows the upload page and starts the upload at once, as the page's opening does.
    /// </summary>
    private void StartUpload(List<IDAMImageModel> images, bool isExistingSpace)
    {
        UploadViewModel = new UploadWebPageViewModel(_albumId, images, _webClient, _shareModel, _specialWebHelper,
            _mainContainer.Current?.PortfolioManager, _connectionMonitor, _dispatcher, _evderiaAPIHelper, _tokenProvider,
            isExistingSpace, _dialogCreator, () => CloseRequested?.Invoke());
        CurrentPage = WebPageKind.Upload;
        UploadViewModel.ShowCommand.ExecuteAsync().DontAwaitLogError();
    }

    public void ShowPreviewWebPage() => CurrentPage = WebPageKind.Preview;

    /// <summary>
    /// A page is made of at least one photo, by a user to whom Spaces are open. No upper count is
    /// known, so the maximum given back is null.
    /// </summary>
    public Task<(bool, int?)> CanCreateAlbumAsync(List<IDAMImageModel> images)
    {
        bool isAvailable = _extensionsManager.IsWebSpacesAvailable || _licenseChecker.GetIsEcosystemAvailable();
        return Task.FromResult<(bool, int?)>((isAvailable && images?.Count > 0, null));
    }

    /// <summary> Photos are added only to an album that the user's portfolio holds. </summary>
    public bool CanAddImageToAlbum(string albumId, List<IDAMImageModel> images)
    {
        return _mainContainer.Current?.PortfolioManager?.Albums?.Any(album => album.AlbumId == albumId) == true;
    }

    public void ShowImagesCountErrorMessage(string albumId, int? maxImagesCount = null)
    {
        string message = maxImagesCount.HasValue
            ? string.Format("A Space holds up to {0} photos.".Translate(), maxImagesCount.Value)
            : "These photos can't be published to a Space.".Translate();
        _dialogCreator.CustomMessageBox.ShowDialog(new MessageBoxInfo("Photos weren't published".Translate(), message, CustomMessageBoxButton.None));
    }
}
