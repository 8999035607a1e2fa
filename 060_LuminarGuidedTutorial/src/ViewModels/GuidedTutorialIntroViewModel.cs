/*
 * Starts a guided tutorial from its intro. When the resources are already present, Start goes
 * straight to StartTutorialAsync. Otherwise it creates a download progress view model and hands it
 * out through DownloadStarted. Each download outcome first calls EndDownload: on completion the
 * tutorial starts, while on failure or cancellation IntroReturnRequested sends the window back to
 * the intro. A tutorial that starts raises CloseRequested; a photo that fails to open returns to
 * the intro instead.
 */
using System;
using System.Threading.Tasks;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics.Loggers;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.GuidedTutorial.Models;
using Luminar.GuidedTutorial.Services;
using Prism.Commands;
using Prism.Events;

namespace Luminar.GuidedTutorial.ViewModels;

/// <summary>
/// The intro of one guided tutorial. Starting it first downloads the tutorial's photo when it is
/// not here yet (the window shows the download's progress in place of the intro), then opens the
/// photo and plays the tutorial's session, and closes the intro.
/// </summary>
public class GuidedTutorialIntroViewModel : GuidedTutorialViewModelBase
{
    private readonly IFiltersDTOFactory _filtersDTOFactory;
    private readonly IGuidedTutorialResourceDownloader _resourceDownloader;
    private readonly IGuidedTutorialStateService _stateService;
    private readonly INavigationManager _navigationManager;
    private readonly GalleryManager _galleryManager;
    private readonly IEventAggregator _eventAggregator;
    private readonly IDialogCreator _dialogCreator;
    private readonly OpenImagesModel _openImagesModel;
    private readonly IGuidedTutorialFeedbackActions _feedbackActions;
    private readonly IFiltersAvailabilityProvider _filtersAvailabilityProvider;

    /// <summary>
    /// Raised by CloseCommand and again after the session has started.
    /// </summary>
    public event EventHandler? CloseRequested;
    public event Action<GuidedTutorialDownloadProgressViewModel>? DownloadStarted;
    public event Action? DownloadProgressCloseRequested;
    public event Action? IntroReturnRequested;

    public DelegateCommand StartCommand { get; }
    public DelegateCommand CloseCommand { get; }

    public GuidedTutorialIntroViewModel(GuidedTutorialModel model, IFiltersDTOFactory filtersDTOFactory,
        IGuidedTutorialResourceDownloader resourceDownloader, IGuidedTutorialStateService stateService,
        INavigationManager navigationManager, GalleryManager galleryManager, IEventAggregator eventAggregator,
        IDialogCreator dialogCreator, OpenImagesModel openImagesModel, IGuidedTutorialFeedbackActions feedbackActions,
        IFiltersAvailabilityProvider filtersAvailabilityProvider) : base(model)
    {
        _filtersDTOFactory = filtersDTOFactory;
        _resourceDownloader = resourceDownloader;
        _stateService = stateService;
        _navigationManager = navigationManager;
        _galleryManager = galleryManager;
        _eventAggregator = eventAggregator;
        _dialogCreator = dialogCreator;
        _openImagesModel = openImagesModel;
        _feedbackActions = feedbackActions;
        _filtersAvailabilityProvider = filtersAvailabilityProvider;

        StartCommand = new DelegateCommand(Start);
        CloseCommand = new DelegateCommand(() => CloseRequested?.Invoke(this, EventArgs.Empty));
    }

    private void Start()
    {
        // When the resources are already present, no progress view is shown and the tutorial
        // starts immediately.
        if (_resourceDownloader.AreResourcesDownloaded(Model))
        {
            StartTutorialAsync().DontAwaitLogError();
            return;
        }

        var progressViewModel = new GuidedTutorialDownloadProgressViewModel(_resourceDownloader, Model);
        // All three handlers are attached, and DownloadStarted is raised, before StartDownload, so
        // the progress view is shown before any outcome can occur.
        progressViewModel.Completed += () =>
        {
            EndDownload(progressViewModel);
            StartTutorialAsync().DontAwaitLogError();
        };
        // Every failure returns to the intro, and the connection-lost dialog appears only when the
        // flag reports no internet connection.
        progressViewModel.Failed += isNoInternetConnection =>
        {
            EndDownload(progressViewModel);
            IntroReturnRequested?.Invoke();
            if (isNoInternetConnection)
            {
                _dialogCreator.ConnectionLostDialog();
            }
        };
        // A cancel returns to the intro without showing a dialog.
        progressViewModel.Cancelled += () =>
        {
            EndDownload(progressViewModel);
            IntroReturnRequested?.Invoke();
        };

        DownloadStarted?.Invoke(progressViewModel);
        progressViewModel.StartDownload();
    }

    /// <summary>
    /// The progress view is closed before it is disposed, and each outcome handler calls this
    /// exactly once.
    /// </summary>
    private void EndDownload(GuidedTutorialDownloadProgressViewModel progressViewModel)
    {
        DownloadProgressCloseRequested?.Invoke();
        progressViewModel.Dispose();
    }

    /// <summary>
    /// Opens the tutorial's photo, then plays the session from its first chapter.
    /// </summary>
    internal async Task StartTutorialAsync()
    {
        var opened = await _openImagesModel.OpenImagesAsync(new[] { _resourceDownloader.GetResourcePath(Model) });
        // A null or empty result means the photo did not open, so the session is never created.
        if (opened == null || opened.Count == 0)
        {
            Log.Warning("Guided tutorial: the photo of '" + Model.TutorialId + "' could not be opened.");
            IntroReturnRequested?.Invoke();
            return;
        }

        // The session is created and started here, and this view model keeps no reference to it.
        new GuidedTutorialSession(Model, _stateService, _navigationManager, _galleryManager, _eventAggregator,
            _feedbackActions, _filtersDTOFactory, _filtersAvailabilityProvider).Start();
        // The intro closes only after the session has started.
        CloseRequested?.Invoke(this, EventArgs.Empty);
    }
}
