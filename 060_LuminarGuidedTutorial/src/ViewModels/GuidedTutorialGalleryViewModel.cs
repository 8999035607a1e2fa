/*
 * Drives a gallery of guided tutorial cards. On navigation it loads the tutorial models, wraps
 * each in a card view model kept in _allTutorials, builds the level, tool and topic filter
 * options, restores saved selections and projects a filtered, sorted subset into Tutorials. Every
 * filter change runs ApplyFiltersAndSort, which rebuilds Tutorials and, once loading has finished,
 * saves the selections to state settings. Zoom changes go through the event aggregator to set the
 * column count, card sizes and preview scale, and previews load per card under one shared
 * cancellation source. On the first launch, questionnaire answers can preselect level and topic
 * filters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Web.DataModels;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Luminar.DAM.Core;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Extensions;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Settings;
using Luminar.GuidedTutorial.Helpers;
using Luminar.GuidedTutorial.Models;
using Luminar.GuidedTutorial.Models.Enums;
using Luminar.GuidedTutorial.Services;
using Luminar.UI.ViewModels.BottomPanel;
using Prism.Commands;
using Prism.Events;

namespace Luminar.GuidedTutorial.ViewModels;

public class GuidedTutorialGalleryViewModel : ObservableItem, INavigateAware
{
    private const double ContainerPadding = 4d;
    private const double HorizontalSpacing = 4d;
    private const double CardPadding = 12d;
    /// <summary>
    /// Height-to-width ratio applied to the preview width in RecalculateItemSize; the product is
    /// rounded to whole units.
    /// </summary>
    private const double ImageAspectRatio = 0.7468354430379747;
    /// <summary>
    /// Questionnaire answer value that MapTopic treats as a chosen option.
    /// </summary>
    private const int SelectedAnswer = 1;
    /// <summary>
    /// Onboarding filters apply only when the launch number equals this value.
    /// </summary>
    private const int FirstLaunchNumber = 1;
    /// <summary>
    /// Card id that IsPinnedFirst compares case-insensitively to keep it at the top while it is not
    /// completed.
    /// </summary>
    private const string GetStartedTutorialId = "get_started_luminar_neo";

    private readonly IDispatcher _dispatcher;
    private readonly IPathsProvider _pathsProvider;
    private readonly IGuidedTutorialLoader _guidedTutorialLoader;
    private readonly ILeftPanelToggleService _leftPanelToggleService;
    private readonly ILeftPanelNavigationModel _leftPanelNavigationModel;
    private readonly IEventAggregator _eventAggregator;
    private readonly IFiltersDTOFactory _filtersDTOFactory;
    private readonly IGuidedTutorialStateService _guidedTutorialStateService;
    private readonly IGuidedTutorialLauncher _launcher;
    private readonly IFiltersAvailabilityProvider _filtersAvailabilityProvider;
    private readonly IQuestionnaireAnswersService _questionnaireFavoritesService;
    private readonly IDAMStateSettings _stateSettings;
    /// <summary>
    /// Full unfiltered card set. Tutorials is only a filtered, sorted view of it, while refreshes
    /// and preview loads run over every card here.
    /// </summary>
    private readonly List<GuidedTutorialCardViewModel> _allTutorials = new();

    private ObservableCollection<GuidedTutorialCardViewModel> _tutorials;
    /// <summary>
    /// Scale implied by the current zoom, while _loadedPreviewScale is the scale of the last
    /// ReloadPreviews; when they match, returning to the page reloads only missing previews.
    /// </summary>
    private PreviewScaleEnum _currentPreviewScale = PreviewScaleEnum.Medium;
    private PreviewScaleEnum _loadedPreviewScale = PreviewScaleEnum.Medium;

    private ZoomGalleryMenuValuesViewModel _zoomMenuViewModel;
    private FilterGroupViewModel _levelFilter;
    private FilterGroupViewModel _toolsFilter;
    private FilterGroupViewModel _topicsFilter;

    private int _columnCount;
    private double _galleryWidth;
    private double _itemSlotWidth;
    private double _itemWidth;
    private double _previewImageSize;
    private double _previewImageHeight;
    private bool _isNavigatedTo;
    private bool _isLoaded;
    private bool _isLeftPanelOpen;
    /// <summary>
    /// Stops a second navigation from starting a parallel load while one is running.
    /// </summary>
    private bool _isLoading;
    /// <summary>
    /// Owned here: each new preview batch cancels and disposes the previous source, and navigating
    /// away cancels it.
    /// </summary>
    private CancellationTokenSource? _previewCts;

    public ObservableCollection<GuidedTutorialCardViewModel> Tutorials
    {
        get => _tutorials;
        private set => SetProperty(ref _tutorials, value);
    }

    public bool IsLeftPanelOpen
    {
        get => _isLeftPanelOpen;
        set => SetProperty(ref _isLeftPanelOpen, value);
    }

    public ObservableCollection<FilterGroupViewModel> Filters { get; } = new();

    public FilterGroupViewModel LevelFilter
    {
        get => _levelFilter;
        private set => SetProperty(ref _levelFilter, value);
    }

    public FilterGroupViewModel ToolsFilter
    {
        get => _toolsFilter;
        private set => SetProperty(ref _toolsFilter, value);
    }

    public FilterGroupViewModel TopicsFilter
    {
        get => _topicsFilter;
        private set => SetProperty(ref _topicsFilter, value);
    }

    /// <summary>
    /// Reads all three groups, which the constructor creates, so it needs construction to have
    /// finished.
    /// </summary>
    public bool HasAnyActiveFilter => LevelFilter.HasActiveFilters ||
                                      ToolsFilter.HasActiveFilters ||
                                      TopicsFilter.HasActiveFilters;

    /// <summary>
    /// The empty state appears only when filters hide every card; an empty catalogue with no
    /// filters shows no empty state.
    /// </summary>
    public bool IsEmptyStateVisible => HasAnyActiveFilter && Tutorials.Count == 0;

    public string EmptyStateTitle => TranslatorExtension.Translate("No tutorials found");

    public string EmptyStateDescription => TranslatorExtension.Translate("Try adjusting or resetting your filters to find what you are looking for.");

    public string ResetFiltersText => TranslatorExtension.Translate("Reset Filters");

    public int ColumnCount
    {
        get => _columnCount;
        private set => SetProperty(ref _columnCount, value);
    }

    public double GalleryWidth
    {
        get => _galleryWidth;
        set
        {
            // SetProperty returns true only when the width actually changed, so layout is
            // recalculated once per change.
            if (SetProperty(ref _galleryWidth, value))
            {
                RecalculateItemSize();
            }
        }
    }

    public double ItemWidth
    {
        get => _itemWidth;
        private set => SetProperty(ref _itemWidth, value);
    }

    public double ItemSlotWidth
    {
        get => _itemSlotWidth;
        private set => SetProperty(ref _itemSlotWidth, value);
    }

    public double PreviewImageSize
    {
        get => _previewImageSize;
        private set => SetProperty(ref _previewImageSize, value);
    }

    public double PreviewImageHeight
    {
        get => _previewImageHeight;
        private set => SetProperty(ref _previewImageHeight, value);
    }

    public ZoomGalleryMenuValuesViewModel ZoomMenuViewModel
    {
        get => _zoomMenuViewModel;
        private set => SetProperty(ref _zoomMenuViewModel, value);
    }

    public DelegateCommand ZoomCommand { get; }

    public DelegateCommand ShowLibraryPanelCommand { get; }

    public DelegateCommand ResetAllFiltersCommand { get; }

    public GuidedTutorialGalleryViewModel(
        IPathsProvider pathsProvider,
        IDispatcher dispatcher,
        IDAMStateSettings stateSettings,
        IEventAggregator eventAggregator,
        IGuidedTutorialLoader guidedTutorialLoader,
        ILeftPanelToggleService leftPanelToggleService,
        ILeftPanelNavigationModel leftPanelNavigationModel,
        IFiltersDTOFactory filtersDTOFactory,
        IGuidedTutorialStateService guidedTutorialStateService,
        IGuidedTutorialLauncher launcher,
        IQuestionnaireAnswersService questionnaireFavoritesService,
        IFiltersAvailabilityProvider filtersAvailabilityProvider)
    {
        _dispatcher = dispatcher;
        _pathsProvider = pathsProvider;
        _questionnaireFavoritesService = questionnaireFavoritesService;
        _stateSettings = stateSettings;
        _guidedTutorialLoader = guidedTutorialLoader;
        _leftPanelToggleService = leftPanelToggleService;
        _leftPanelNavigationModel = leftPanelNavigationModel;
        _eventAggregator = eventAggregator;
        _filtersDTOFactory = filtersDTOFactory;
        _guidedTutorialStateService = guidedTutorialStateService;
        _launcher = launcher;
        _filtersAvailabilityProvider = filtersAvailabilityProvider;

        // Sets the initial state here; the CurrentModeChanged subscription keeps it in sync
        // afterwards.
        IsLeftPanelOpen = _leftPanelNavigationModel.IsCurrentMode(NavigationToViewLeftPanelEnum.Catalog);
        _leftPanelNavigationModel.CurrentModeChanged += OnLeftPanelModeChanged;
        _questionnaireFavoritesService.QuestionnaireChanged += OnQuestionnaireChanged;

        Tutorials = [];

        // Each group gets ApplyFiltersAndSort to rerun filtering; level and tools also get
        // handlers that send analytics for a chosen option, and topics pass null.
        LevelFilter = new FilterGroupViewModel(
            TranslatorExtension.Translate("Level"),
            ApplyFiltersAndSort,
            OnLevelFilterSelected);
        ToolsFilter = new FilterGroupViewModel(
            TranslatorExtension.Translate("Tools"),
            ApplyFiltersAndSort,
            OnToolFilterSelected);
        TopicsFilter = new FilterGroupViewModel(
            TranslatorExtension.Translate("Topics"),
            ApplyFiltersAndSort,
            null);

        Filters.Add(LevelFilter);
        Filters.Add(ToolsFilter);
        Filters.Add(TopicsFilter);

        ZoomMenuViewModel = new ZoomGalleryMenuValuesViewModel(stateSettings, eventAggregator);
        ZoomMenuViewModel.Zoom += OnZoom;
        ZoomCommand = new DelegateCommand(ZoomCommandExecute);
        ShowLibraryPanelCommand = new DelegateCommand(ShowLibraryPanelCommandExecute);
        ResetAllFiltersCommand = new DelegateCommand(ResetAllFiltersCommandExecute);

        // Subscribed on the UI thread with keepSubscriberReferenceAlive false, so Prism holds only
        // a weak reference. OnZoom publishes this same event, so this view model's own zoom also
        // reaches ApplyZoom through it.
        eventAggregator.GetEvent<DAMEvents.PreferredItemHeightChanged>()
            .Subscribe(OnPreferredItemHeightChanged, ThreadOption.UIThread, false);

        // Column count and preview scale come from the saved height. GalleryWidth is still zero
        // here, so card sizes are computed later, when the view sets the width.
        ColumnCount = PreferredItemHeightHelper.ToCellsInRowCount(stateSettings.SelectedGalleryItemHeight);
        _currentPreviewScale = ToPreviewScale(stateSettings.SelectedGalleryItemHeight);
    }

    /// <summary>
    /// The document argument is ignored; the interface call takes the same path as a direct call.
    /// </summary>
    void INavigateAware.OnNavigateTo(IImageDocument document) => OnNavigateTo();

    public void OnNavigateTo()
    {
        _isNavigatedTo = true;
        Analytics.Send(AnalyticsEventsEnum.VisitOfferTutorialsPage, null);

        // The first navigation only starts the background load, which does its own filtering and
        // preview loading. If that load fails, _isLoaded stays false and the next navigation tries
        // again.
        if (!_isLoaded && !_isLoading)
        {
            _isLoading = true;
            LoadTutorialsAsync().DontAwaitLogError();
            return;
        }

        // On later visits, card states are refreshed and filters reapplied, because sorting
        // depends on IsCompleted. Previews reload fully only if the zoom scale changed while the
        // page was away, since ApplyZoom skips reloading then.
        _dispatcher.Invoke(() =>
        {
            foreach (GuidedTutorialCardViewModel tutorial in _allTutorials)
            {
                tutorial.RefreshState();
            }

            ApplyFiltersAndSort();
            ReloadPreviews(onlyMissing: _loadedPreviewScale == _currentPreviewScale);
        });
    }

    public void OnNavigateFrom()
    {
        _isNavigatedTo = false;
        // Stops in-flight preview loads; the source is disposed when the next batch replaces it.
        _previewCts?.Cancel();
    }

    private async Task LoadTutorialsAsync()
    {
        try
        {
            // Loads with no cancellation token, so leaving the page does not stop the load; the
            // rest runs through the dispatcher.
            IReadOnlyList<GuidedTutorialModel> tutorials = await _guidedTutorialLoader
                .LoadAsync(_pathsProvider.GetUserGuidedTutorialsFolderPath(), default)
                .FreeContext();

            _dispatcher.Invoke(() =>
            {
                _allTutorials.Clear();

                foreach (GuidedTutorialModel tutorial in tutorials)
                {
                    _allTutorials.Add(new GuidedTutorialCardViewModel(
                        tutorial,
                        _guidedTutorialStateService,
                        _launcher));
                }

                // Options must exist before RestoreSavedFilters can select them. The following
                // ApplyFiltersAndSort does not save, because _isLoaded is still false, so
                // restoring never rewrites the stored filters.
                BuildFilterOptions();
                RestoreSavedFilters();

                ApplyFiltersAndSort();

                // Previews load only if the page is still shown; otherwise the next OnNavigateTo
                // reloads the missing ones.
                if (_isNavigatedTo)
                {
                    ReloadPreviews();
                }
            });

            // Set only after the dispatcher block, so the onboarding pass that follows can
            // override the restored filters, and its ApplyFiltersAndSort then saves the result.
            _isLoaded = true;
            TryApplyOnboardingFilters();
        }
        catch (Exception ex)
        {
            // Failures are only logged; the list stays empty and _isLoaded stays false.
            Log.Error(ex);
        }
        finally
        {
            _isLoading = false;
        }
    }

    private void OnQuestionnaireChanged(QuestionnaireAnswers answers)
    {
        // Answers that arrive before loading are not lost: LoadTutorialsAsync runs
        // TryApplyOnboardingFilters itself once loading completes.
        if (!_isLoaded)
        {
            return;
        }

        TryApplyOnboardingFilters();
    }

    private void TryApplyOnboardingFilters()
    {
        // Onboarding preselection happens only on the first launch; on any later launch the saved
        // filters stay as they are.
        if (_stateSettings.LaunchNumber != FirstLaunchNumber)
        {
            return;
        }

        QuestionnaireAnswers? answers = _questionnaireFavoritesService.GetCachedAnswers();
        if (answers is null)
        {
            return;
        }

        LevelEnum? level = GuidedTutorialLevelResolver.Resolve(answers);
        TopicEnum? topic = MapTopic(answers);

        // With neither a level nor a topic resolved, the current filters stay untouched.
        if (level is null && topic is null)
        {
            return;
        }

        // Runs on the dispatcher because it changes filter groups and rebuilds the bound Tutorials
        // collection.
        _dispatcher.Invoke(() => ApplyOnboardingFilters(level, topic));
    }

    private void ApplyOnboardingFilters(LevelEnum? level, TopicEnum? topic)
    {
        // Both selections are made before a single ApplyFiltersAndSort, so the list is rebuilt and
        // saved once.
        if (level is not null)
        {
            LevelFilter.SelectSilently(option => option.Value is LevelEnum value && value == level.Value);
        }

        if (topic is not null)
        {
            TopicsFilter.SelectSilently(option => option.Value is TopicEnum value && value == topic.Value);
        }

        ApplyFiltersAndSort();
    }

    /// <summary>
    /// The first chosen answer in this fixed order wins. For example, if MainlyTravelEdit and
    /// MainlyRetouching are both 1, the topic is LandscapeAndTravel. With none chosen, the result
    /// is null.
    /// </summary>
    private static TopicEnum? MapTopic(QuestionnaireAnswers answers)
    {
        TopicEnum? topic = null;
        if (answers.MainlyEnhancements == SelectedAnswer)
        {
            topic = TopicEnum.GetStarted;
        }
        else if (answers.MainlyTravelEdit == SelectedAnswer)
        {
            topic = TopicEnum.LandscapeAndTravel;
        }
        else if (answers.MainlyRetouching == SelectedAnswer)
        {
            topic = TopicEnum.PortraitAndPeople;
        }
        else if (answers.MainlyCreativeEdit == SelectedAnswer)
        {
            topic = TopicEnum.CreativeAI;
        }

        return topic;
    }

    private void ReloadPreviews(bool onlyMissing = false)
    {
        // Records the scale being loaded so OnNavigateTo can later tell whether a full reload is
        // needed.
        _loadedPreviewScale = _currentPreviewScale;
        CancellationToken token = ResetPreviewCancellation();

        foreach (GuidedTutorialCardViewModel tutorial in _allTutorials)
        {
            // On a partial reload, cards that already have a preview are skipped, so only failed
            // or cancelled loads are retried.
            if (onlyMissing && tutorial.HasPreview)
            {
                continue;
            }

            // Loads are started without awaiting; each gets the batch token, and errors are
            // logged.
            tutorial.LoadPreviewForScaleAsync(_currentPreviewScale, token, false).DontAwaitLogError();
        }
    }

    private CancellationToken ResetPreviewCancellation()
    {
        // The old source is cancelled before it is replaced, so loads from the previous batch see
        // cancellation and cannot overwrite previews at the new scale.
        _previewCts?.Cancel();
        _previewCts?.Dispose();
        _previewCts = new CancellationTokenSource();
        return _previewCts.Token;
    }

    private void BuildFilterOptions()
    {
        LevelFilter.ClearOptions();
        ToolsFilter.ClearOptions();
        TopicsFilter.ClearOptions();

        // Level options are always these three, whether or not any tutorial uses them.
        LevelEnum[] levels =
        [
            LevelEnum.Beginner,
            LevelEnum.Intermediate,
            LevelEnum.Advanced
        ];

        foreach (LevelEnum level in levels)
        {
            LevelFilter.AddOption(TranslatorExtension.Translate(level.ToString()), level);
        }

        // Tool ids go through GetToolFilterId before deduplication, so ids that resolve to the
        // same active filter give one option. Options are ordered by the resolved name ignoring
        // case, and the translated name is shown.
        IEnumerable<(string Id, string Name)> tools = _allTutorials
            .SelectMany(t => t.Tools)
            .Select(GetToolFilterId)
            .Distinct()
            .Select(id => (Id: id, Name: GetToolName(id)))
            .OrderBy(tool => tool.Name, StringComparer.OrdinalIgnoreCase);

        foreach ((string Id, string Name) tool in tools)
        {
            ToolsFilter.AddOption(TranslatorExtension.Translate(tool.Name), tool.Id);
        }

        // Only topics used by at least one tutorial become options, in the enum's declaration
        // order.
        TopicEnum[] allTopics = (TopicEnum[])Enum.GetValues(typeof(TopicEnum));
        HashSet<TopicEnum> seenTopics = [.._allTutorials.SelectMany(t => t.Topics)];

        foreach (TopicEnum topic in allTopics.Where(t => seenTopics.Contains(t)))
        {
            TopicsFilter.AddOption(TranslatorExtension.Translate(topic.GetMember()), topic);
        }
    }

    /// <summary>
    /// Within a group a card matches if any selected value matches; across groups every group with
    /// a selection must match, and a group with none selected does not restrict.
    /// </summary>
    private void ApplyFiltersAndSort()
    {
        HashSet<LevelEnum> selectedLevels = ActiveValues<LevelEnum>(LevelFilter);
        HashSet<string> selectedTools = ActiveValues<string>(ToolsFilter);
        HashSet<TopicEnum> selectedTopics = ActiveValues<TopicEnum>(TopicsFilter);

        IEnumerable<GuidedTutorialCardViewModel> filtered = _allTutorials.AsEnumerable();

        if (selectedLevels.Count > 0)
        {
            filtered = filtered.Where(t => selectedLevels.Contains(t.Level));
        }

        if (selectedTools.Count > 0)
        {
            // Card tool ids are mapped the same way as in BuildFilterOptions, so they compare
            // equal to the option values.
            filtered = filtered.Where(t => t.Tools.Select(GetToolFilterId)
                .Any(selectedTools.Contains));
        }

        if (selectedTopics.Count > 0)
        {
            filtered = filtered.Where(t => t.Topics.Any(selectedTopics.Contains));
        }

        // Sort keys in order: the pinned get-started card, unfinished before completed, Beginner
        // to Advanced, newest AddedAt first, then title ignoring case. For example, two unfinished
        // Beginner cards show the more recently added one first.
        IEnumerable<GuidedTutorialCardViewModel> sorted = filtered
            .OrderBy(t => IsPinnedFirst(t) ? 0 : 1)
            .ThenBy(t => t.IsCompleted ? 1 : 0)
            .ThenBy(t => LevelSortOrder(t.Level))
            .ThenByDescending(t => t.AddedAt)
            .ThenBy(t => t.Title, StringComparer.OrdinalIgnoreCase);

        // The collection is refilled in place, so bindings keep the same instance.
        Tutorials.Clear();
        foreach (GuidedTutorialCardViewModel tutorial in sorted)
        {
            Tutorials.Add(tutorial);
        }

        // These computed properties depend on filter state and Tutorials.Count, so change notices
        // are raised by hand.
        RaisePropertyChanged(nameof(HasAnyActiveFilter));
        RaisePropertyChanged(nameof(IsEmptyStateVisible));

        // Skipped during the initial load, so restoring saved filters does not write them back.
        if (_isLoaded)
        {
            SaveSelectedFilters();
        }
    }

    private void RestoreSavedFilters()
    {
        GuidedTutorialFiltersDataModel? saved = _stateSettings.GuidedTutorialFilters;
        if (saved is null)
        {
            return;
        }

        SelectSavedOptions(LevelFilter, saved.Levels);
        SelectSavedOptions(ToolsFilter, saved.Tools);
        SelectSavedOptions(TopicsFilter, saved.Topics);
    }

    private static void SelectSavedOptions(FilterGroupViewModel filter, List<string> savedValues)
    {
        if (savedValues?.Count > 0)
        {
            // Matches on the option value's ToString; a LevelEnum option is saved as its enum
            // name. Saved values with no matching option are ignored.
            filter.SelectSilently(option => savedValues.Contains(ToPersistedValue(option.Value)));
        }
    }

    private void SaveSelectedFilters()
    {
        List<string> levels = PersistedValues(LevelFilter);
        List<string> tools = PersistedValues(ToolsFilter);
        List<string> topics = PersistedValues(TopicsFilter);

        GuidedTutorialFiltersDataModel? current = _stateSettings.GuidedTutorialFilters;
        // SequenceEqual is order-sensitive, so the same values in a different order still count as
        // a change and are saved.
        if (current is not null &&
            current.Levels.SequenceEqual(levels) &&
            current.Tools.SequenceEqual(tools) &&
            current.Topics.SequenceEqual(topics))
        {
            return;
        }

        // A new data model instance is assigned and then saved explicitly; only the assignment and
        // the Save call persist it.
        _stateSettings.GuidedTutorialFilters = new GuidedTutorialFiltersDataModel
        {
            Levels = levels,
            Tools = tools,
            Topics = topics
        };
        _stateSettings.Save();
    }

    private static List<string> PersistedValues(FilterGroupViewModel filter)
    {
        return filter.Options
            .Where(o => o.IsSelected)
            .Select(o => ToPersistedValue(o.Value))
            .ToList();
    }

    private static string ToPersistedValue(object? value)
    {
        // A null option value is stored as an empty string.
        return value?.ToString() ?? string.Empty;
    }

    private void OnLevelFilterSelected(FilterOptionViewModel option)
    {
        if (option?.Value is LevelEnum level)
        {
            Analytics.Send(AnalyticsEventsEnum.FilterByCategory, $"By Level — {level}");
        }
    }

    private void OnToolFilterSelected(FilterOptionViewModel option)
    {
        if (option?.Value is string toolId)
        {
            Analytics.Send(AnalyticsEventsEnum.FilterByCategory, $"By Tool — {GetToolName(toolId)}");
        }
    }

    private void ResetAllFiltersCommandExecute()
    {
        // Groups are reset silently and filtering runs once afterwards, which also saves the empty
        // selections.
        LevelFilter.ResetSilently();
        ToolsFilter.ResetSilently();
        TopicsFilter.ResetSilently();
        ApplyFiltersAndSort();
    }

    private void ZoomCommandExecute()
    {
        ZoomMenuViewModel.ZoomCommandExecute();
    }

    private void ShowLibraryPanelCommandExecute()
    {
        _leftPanelToggleService.ToggleCatalogPanel();
    }

    private void OnLeftPanelModeChanged(NavigationToViewLeftPanelEnum view)
    {
        IsLeftPanelOpen = view == NavigationToViewLeftPanelEnum.Catalog;
    }

    private void OnZoom(PreferredItemHeightEnum preferredHeight)
    {
        // Writes the setting and publishes only on a real change; the published event comes back
        // through OnPreferredItemHeightChanged to apply the zoom.
        if (SettingsProvider.DAMSettings.SelectedGalleryItemHeight != preferredHeight)
        {
            SettingsProvider.DAMSettings.SelectedGalleryItemHeight = preferredHeight;
            _eventAggregator.GetEvent<DAMEvents.PreferredItemHeightChanged>().Publish(preferredHeight);
        }
    }

    private void OnPreferredItemHeightChanged(PreferredItemHeightEnum preferredHeight)
    {
        ApplyZoom(preferredHeight);
    }

    private void ApplyZoom(PreferredItemHeightEnum preferredHeight)
    {
        // The column count must be set before RecalculateItemSize, which divides by it.
        ColumnCount = PreferredItemHeightHelper.ToCellsInRowCount(preferredHeight);
        RecalculateItemSize();

        _currentPreviewScale = ToPreviewScale(preferredHeight);

        // While the page is hidden the reload is deferred: the new scale differs from
        // _loadedPreviewScale, so OnNavigateTo reloads every preview.
        if (_isNavigatedTo)
        {
            ReloadPreviews();
        }
    }

    private void RecalculateItemSize()
    {
        // Nothing is computed until the view reports a width and there is at least one column,
        // which avoids dividing by zero.
        if (GalleryWidth <= double.Epsilon || ColumnCount <= 0)
        {
            return;
        }

        // For example, width 804 with 4 columns gives slot (804 - 4) / 4 = 200, card 196, preview
        // 196 - 24 = 172 and height round(172 × 0.74684) = 128.
        double itemSlotWidth = (GalleryWidth - ContainerPadding) / ColumnCount;
        double cardWidth = itemSlotWidth - HorizontalSpacing;

        // A slot too narrow for a card keeps the previous sizes instead of setting zero or
        // negative ones.
        if (cardWidth <= double.Epsilon)
        {
            return;
        }

        double previewSize = cardWidth - CardPadding * 2;
        double previewHeight = Math.Round(previewSize * ImageAspectRatio);

        // A card narrower than twice CardPadding gives a negative preview size, which these clamps
        // raise to zero.
        ItemSlotWidth = Math.Max(0d, itemSlotWidth);
        ItemWidth = Math.Max(0d, cardWidth);
        PreviewImageSize = Math.Max(0d, previewSize);
        PreviewImageHeight = Math.Max(0d, previewHeight);
    }

    /// <summary>
    /// Casts each selected value to T, so callers must pass the type the group's options hold:
    /// LevelEnum for levels, string for tools and TopicEnum for topics, as built in
    /// BuildFilterOptions. Otherwise the cast throws.
    /// </summary>
    private static HashSet<T> ActiveValues<T>(FilterGroupViewModel group)
    {
        return new HashSet<T>(group.Options
            .Where(o => o.IsSelected)
            .Select(o => (T)o.Value));
    }

    private static bool IsPinnedFirst(GuidedTutorialCardViewModel card)
    {
        // Once the get-started tutorial is completed it loses its pin and sorts with the rest.
        return !card.IsCompleted &&
               string.Equals(card.TutorialId, GetStartedTutorialId, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Levels outside the three known ones sort after Advanced.
    /// </summary>
    private static int LevelSortOrder(LevelEnum level) => level switch
    {
        LevelEnum.Beginner => 0,
        LevelEnum.Intermediate => 1,
        LevelEnum.Advanced => 2,
        _ => 3
    };

    private string GetToolName(string toolId)
    {
        return ToolNameHelper.Resolve(toolId, _filtersDTOFactory);
    }

    private string GetToolFilterId(string toolId)
    {
        FilterType filterType = toolId.ToFilterType();
        // The crop types use a dedicated lookup; every other type asks for the active type of that
        // filter.
        FilterType active = filterType is FilterType.CropExtend or FilterType.CropTheWater
            ? _filtersAvailabilityProvider.GetActiveCropFilterType()
            : _filtersAvailabilityProvider.GetActiveFilterType(filterType);

        // When the active type differs from the tool's own type, its description becomes the
        // option id, so every tool id that resolves to that active type shares one option.
        // Otherwise the id is used unchanged.
        return active != filterType ? active.GetDescription() : toolId;
    }

    /// <summary>
    /// The two largest heights share the large preview scale; unknown heights fall back to medium.
    /// </summary>
    private static PreviewScaleEnum ToPreviewScale(PreferredItemHeightEnum preferredHeight)
    {
        return preferredHeight switch
        {
            PreferredItemHeightEnum.Small => PreviewScaleEnum.Small,
            PreferredItemHeightEnum.Medium => PreviewScaleEnum.Medium,
            PreferredItemHeightEnum.Large or PreferredItemHeightEnum.Largest => PreviewScaleEnum.Large,
            _ => PreviewScaleEnum.Medium
        };
    }
}
