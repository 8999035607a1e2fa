/*
 * Chooses and builds the shortcuts view model that matches the interface language in use. The
 * constructor receives the shared services, checks most of them, and reads the current translation
 * from the Translator singleton once. GetShortcutsViewModel then switches on that translation's
 * language and hands the same eight services, in the same order, to the chosen type. Each call
 * creates a new view model, so callers own the instance they receive.
 */
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Interfaces.ViewModels;
using Common.Localizer;
using Common.Localizer.Enums;
using Common.Localizer.Interfaces;
using Luminar.DAM.AppBase.ViewModels;
using Luminar.DAM.ViewModels;
using Prism.Events;
using IShortcutsViewModelFactory = Common.Infrastructure.Interfaces.IShortcutsViewModelFactory;

namespace Luminar.DAM.AppBase.Factories;

public class ShortcutsViewModelFactory : IShortcutsViewModelFactory
{
    private readonly ITranslationData _currentTranslation;
    private readonly IPluginHelper _pluginHelper;
    private readonly IEventAggregator _eventAggregator;
    private readonly IDispatcher _dispatcher;
    private readonly IImageComposerStorage _composerStorage;
    private readonly IInstrumentCollapser _instrumentCollapser;
    private readonly IRightPanelNavigationModel _rightPanelNavigationModel;
    private readonly INavigationManager _navigationManager;
    private readonly IToolsFiltersTabStateNotifier _toolsTabNotifier;

    public ShortcutsViewModelFactory(
        IEventAggregator eventAggregator,
        IDispatcher dispatcher,
        IImageComposerStorage composerStorage,
        IInstrumentCollapser collapser,
        IRightPanelNavigationModel rightPanelNavigationModel,
        INavigationManager navigationManager,
        IPluginHelper pluginHelper,
        IToolsFiltersTabStateNotifier toolsFiltersTabStateNotifier)
    {
        // Six dependencies go through OrThrowIfNull before being stored. The plugin helper and the
        // tools tab notifier are assigned below without that check, so whatever value they hold,
        // null included, is passed unchanged to every view model built later.
        _eventAggregator = eventAggregator.OrThrowIfNull(nameof(eventAggregator));
        _dispatcher = dispatcher.OrThrowIfNull(nameof(dispatcher));
        _composerStorage = composerStorage.OrThrowIfNull(nameof(composerStorage));
        _instrumentCollapser = collapser.OrThrowIfNull(nameof(collapser));
        _rightPanelNavigationModel = rightPanelNavigationModel.OrThrowIfNull(nameof(rightPanelNavigationModel));
        _navigationManager = navigationManager.OrThrowIfNull(nameof(navigationManager));
        // The translation is looked up only here, at construction. Later calls to
        // GetShortcutsViewModel read the Language of this same object rather than asking
        // Translator again, so one factory instance keeps the translation object it started with.
        _currentTranslation = Translator.Instance.GetCurrentTranslation();
        _toolsTabNotifier = toolsFiltersTabStateNotifier;
        _pluginHelper = pluginHelper;
    }

    /// <summary>
    /// German, French, Italian and Spanish each map to their own view model type. Any other
    /// language value falls through the discard arm to the general ShortcutsViewModel. For example,
    /// a French translation yields a new ShortcutsFrViewModel on each call, while a value not
    /// listed here yields a ShortcutsViewModel.
    /// </summary>
    public IShortcutsViewModel GetShortcutsViewModel() =>
        _currentTranslation.Language switch
        {
            TranslationLanguagesEnum.German => new ShortcutsDeViewModel(
                _eventAggregator,
                _dispatcher,
                _composerStorage,
                _instrumentCollapser,
                _rightPanelNavigationModel,
                _navigationManager,
                _pluginHelper,
                _toolsTabNotifier),
            TranslationLanguagesEnum.French => new ShortcutsFrViewModel(
                _eventAggregator,
                _dispatcher,
                _composerStorage,
                _instrumentCollapser,
                _rightPanelNavigationModel,
                _navigationManager,
                _pluginHelper,
                _toolsTabNotifier),
            TranslationLanguagesEnum.Italian => new DefaultShortcutsItViewModel(
                _eventAggregator,
                _dispatcher,
                _composerStorage,
                _instrumentCollapser,
                _rightPanelNavigationModel,
                _navigationManager,
                _pluginHelper,
                _toolsTabNotifier),
            TranslationLanguagesEnum.Spanish => new ShortcutsEsViewModel(
                _eventAggregator,
                _dispatcher,
                _composerStorage,
                _instrumentCollapser,
                _rightPanelNavigationModel,
                _navigationManager,
                _pluginHelper,
                _toolsTabNotifier),
            _ => new ShortcutsViewModel(
                _eventAggregator,
                _dispatcher,
                _composerStorage,
                _instrumentCollapser,
                _rightPanelNavigationModel,
                _navigationManager,
                _pluginHelper,
                _toolsTabNotifier)
        };
}
