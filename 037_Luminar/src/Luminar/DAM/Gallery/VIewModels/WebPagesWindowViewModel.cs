using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.DataModels.Dialogs;
using Common.Infrastructure.Enums.Dialogs;
using Common.Core.Interfaces;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Managers;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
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
        CurrentPage = WebPageKind.Info;
    }

    public void ShowUploadingWebPage() => CurrentPage = WebPageKind.Upload;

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
