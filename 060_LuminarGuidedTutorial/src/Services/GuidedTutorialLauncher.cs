/*
 * Opens guided tutorials by id. OpenAsync looks the id up in an in-memory catalog of tutorial
 * models, which is loaded lazily from the user's guided tutorials folder through the loader, and
 * then has the dispatcher run Open. The catalog lives in _tutorials, and _isLoaded marks that a
 * load has succeeded. A lookup miss triggers one reload, which picks up tutorials added to the
 * folder since the last load. Open builds the intro view model from the injected services,
 * announces the modal window on the event aggregator, and then blocks in ShowDialog until the
 * window closes.
 */
using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.GuidedTutorial.Models;
using Luminar.GuidedTutorial.ViewModels;
using Luminar.GuidedTutorial.Views;
using Luminar.UI;
using Common.MVVM.Extensions;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Dialogs;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Logics.Loggers;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Luminar.GuidedTutorial.Services;

/// <inheritdoc cref="IGuidedTutorialLauncher"/>
public class GuidedTutorialLauncher : IGuidedTutorialLauncher
{
    private readonly IPathsProvider _pathsProvider;
    private readonly IDispatcher _dispatcher;
    private readonly IGuidedTutorialLoader _guidedTutorialLoader;
    private readonly IFiltersDTOFactory _filtersDTOFactory;
    private readonly IEventAggregator _eventAggregator;
    private readonly IGuidedTutorialResourceDownloader _guidedTutorialResourceDownloader;
    private readonly IGuidedTutorialStateService _guidedTutorialStateService;
    private readonly INavigationManager _navigationManager;
    private readonly GalleryManager _galleryManager;
    private readonly IDialogCreator _dialogCreator;
    private readonly OpenImagesModel _openImagesModel;
    private readonly IGuidedTutorialFeedbackActions _feedbackActions;
    private readonly IFiltersAvailabilityProvider _filtersAvailabilityProvider;
    /// <summary>
    /// Catalog from the most recent successful load. It stays null until a load succeeds, and a
    /// later failed load leaves the previous list in place.
    /// </summary>
    private IReadOnlyList<GuidedTutorialModel> _tutorials;
    /// <summary>
    /// Set to true after the first successful load, after which ResolveAsync reuses _tutorials
    /// instead of reading the folder. Nothing here ever sets it back to false.
    /// </summary>
    private bool _isLoaded;

    public GuidedTutorialLauncher(
        IPathsProvider pathsProvider,
        IDispatcher dispatcher,
        IGuidedTutorialLoader guidedTutorialLoader,
        IFiltersDTOFactory filtersDTOFactory,
        IEventAggregator eventAggregator,
        IGuidedTutorialResourceDownloader guidedTutorialResourceDownloader,
        IGuidedTutorialStateService guidedTutorialStateService,
        INavigationManager navigationManager,
        GalleryManager galleryManager,
        IDialogCreator dialogCreator,
        OpenImagesModel openImagesModel,
        IGuidedTutorialFeedbackActions feedbackActions,
        IFiltersAvailabilityProvider filtersAvailabilityProvider)
    {
        _pathsProvider = pathsProvider;
        _dispatcher = dispatcher;
        _guidedTutorialLoader = guidedTutorialLoader;
        _filtersDTOFactory = filtersDTOFactory;
        _eventAggregator = eventAggregator;
        _guidedTutorialResourceDownloader = guidedTutorialResourceDownloader;
        _guidedTutorialStateService = guidedTutorialStateService;
        _navigationManager = navigationManager;
        _galleryManager = galleryManager;
        _dialogCreator = dialogCreator;
        _openImagesModel = openImagesModel;
        _feedbackActions = feedbackActions;
        _filtersAvailabilityProvider = filtersAvailabilityProvider;
    }

    /// <summary>
    /// Returns false when the id is null, empty or still unknown after a reload. Otherwise it
    /// returns true once the dispatcher has run Open.
    /// </summary>
    public async Task<bool> OpenAsync(string tutorialId)
    {
        var model = await ResolveAsync(tutorialId).FreeContext();

        if (model == null)
        {
            Log.Warning("Guided tutorial: '" + tutorialId + "' is not installed, nothing to open.");
            return false;
        }

        // Open creates WPF windows, so it is handed to the dispatcher rather than run on whatever
        // thread the awaited load resumed on.
        await _dispatcher.InvokeAsync(() => Open(model)).FreeContext();
        return true;
    }

    /// <summary>
    /// Opens a tutorial that is already loaded in memory. Must run on the UI thread.
    /// </summary>
    public void Open(GuidedTutorialModel model)
    {
        if (model == null)
        {
            return;
        }

        // Every service the intro flow needs is passed in here. The launcher keeps no reference to
        // the view model or the window afterwards.
        var viewModel = new GuidedTutorialIntroViewModel(model, _filtersDTOFactory, _guidedTutorialResourceDownloader, _guidedTutorialStateService, _navigationManager, _galleryManager, _eventAggregator, _dialogCreator, _openImagesModel, _feedbackActions, _filtersAvailabilityProvider);
        var window = new GuidedTutorialIntroWindow(viewModel, _eventAggregator)
        {
            Owner = Application.Current?.MainWindow
        };

        // Published before ShowDialog because ShowDialog blocks until the window closes, so
        // subscribers hear of the modal window while it is still open.
        _eventAggregator.GetEvent<ModalWebWindowOpened>().Publish();
        window.ShowDialog();
    }

    /// <summary>
    /// Resolves a tutorial by id, loading the tutorial catalog if it hasn't been loaded yet. Returns null if tutorial directory is not installed.
    /// If the id is not found, the catalog is rescanned once before giving up.
    /// </summary>
    internal async Task<GuidedTutorialModel> ResolveAsync(string tutorialId)
    {
        // A null or empty id returns at once without touching the disk.
        if (string.IsNullOrEmpty(tutorialId))
        {
            return null;
        }

        // Only the first call loads the catalog. If that load threw, _isLoaded stays false and the
        // next call tries again.
        var tutorials = _isLoaded ? _tutorials : await LoadAsync().FreeContext();
        var model = Find(tutorials, tutorialId);

        // Example: the catalog holds ids "a" and "b", and "c" is requested; one reload runs, and
        // null is returned if "c" is still absent. A miss right after a first load on this same
        // call still causes a second load.
        if (model == null)
        {
            model = Find(await LoadAsync().FreeContext(), tutorialId);
        }

        return model;
    }

    private async Task<IReadOnlyList<GuidedTutorialModel>> LoadAsync()
    {
        try
        {
            // The folder path comes from the paths provider on every load, so a reload always
            // rescans the same location.
            _tutorials = await _guidedTutorialLoader
                .LoadAsync(_pathsProvider.GetUserGuidedTutorialsFolderPath())
                .FreeContext();
            _isLoaded = true;
        }
        catch (Exception exception)
        {
            // Exceptions are logged and swallowed, and the method then returns whatever _tutorials
            // already held, which may be null.
            Log.Error(exception);
        }

        return _tutorials;
    }

    private static GuidedTutorialModel Find(IReadOnlyList<GuidedTutorialModel> tutorials, string tutorialId)
    {
        // The match ignores case, so "Intro" and "intro" name the same tutorial. On duplicate ids
        // the first entry wins, a null list yields null, and null entries never match a non-null
        // id.
        return tutorials?.FirstOrDefault(
            tutorial => string.Equals(tutorial?.TutorialId, tutorialId, StringComparison.OrdinalIgnoreCase));
    }
}
