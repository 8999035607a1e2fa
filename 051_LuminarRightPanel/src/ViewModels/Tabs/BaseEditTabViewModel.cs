/*
 * Represents one edit tab in the right panel: its translated title, button type and highlight
 * state, plus the histogram-related view models it exposes. The histogram and hot-and-cold-pixel
 * view models are static and created lazily on first access. Every tab instance therefore shares
 * the pair built from whichever instance touched them first. The full constructor also subscribes
 * to histogram visibility events and to current-layer changes, and sends layer changes to the
 * virtual OnCurrentLayerChanged for subclasses. The shorter constructors skip all of those
 * dependencies.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Localizer.Helpers;
using Common.MVVM;
using Luminar.Filters.Tabs;
using Luminar.Filters.Tabs.Content.Interfaces;
using Luminar.RightPanel.ViewModels.Histogram;
using Prism.Events;

using System;
using System.Threading.Tasks;

namespace Luminar.RightPanel.ViewModels.Tabs
{
    public class BaseEditTabViewModel : ObservableItem, IEditTabViewModel
    {
        private readonly IDispatcher _dispatcher;
        private readonly IImageComposerStorage _composerStorage;
        private readonly IToolsFiltersTabStateReporter _toolsFiltersTabStateReporter;
        /// <summary>
        /// Written only by OnHistogramVisibilityChanged, which the subscription delivers on the UI
        /// thread.
        /// </summary>
        private bool _histogramIsVisible;

        private readonly IHistogramManager _histogramManager;
        /// <summary>
        /// Static, so one instance serves all tabs; the first access through HistogramViewModel
        /// fixes which manager and dispatcher it uses.
        /// </summary>
        private static HistogramViewModel? _histogramViewModel;
        private static ShowHotAndColdPixelsViewModel? _showHotAndColdPixelsViewModel;
        private readonly IRightPanelStateReporter _rightPanelStateReporter;
        public event Action? HighlightChanged;

        public string TypeName { get; }
        public bool IsSelected { get; set; }

        public bool HistogramIsVisible
        {
            get => _histogramIsVisible;
            private set => SetProperty(ref _histogramIsVisible, value);
        }

        public HistogramViewModel HistogramViewModel => _histogramViewModel ??= new HistogramViewModel(_histogramManager, _dispatcher);

        public ShowHotAndColdPixelsViewModel ShowHotAndColdPixelsViewModel =>
            _showHotAndColdPixelsViewModel ??= new ShowHotAndColdPixelsViewModel(_composerStorage, _rightPanelStateReporter);

        /// <summary>
        /// Chains to the three-argument constructor first, so BackTitle is the untranslated
        /// typeName; TypeName and Type are then assigned again with the same values.
        /// </summary>
        public BaseEditTabViewModel(IImageComposerStorage composerStorage,
                                    string typeName,
                                    IDispatcher dispatcher,
                                    IToolsFiltersTabStateReporter toolsFiltersTabStateReporter,
                                    IHistogramManager histogramManager,
                                    IRightPanelStateReporter rightPanelStateReporter,
                                    IEventAggregator eventAggregator,
                                    ButtonType type) : this(typeName, type, typeName)
        {
            _dispatcher = dispatcher;
            _composerStorage = composerStorage;
            _histogramManager = histogramManager;
            _rightPanelStateReporter = rightPanelStateReporter;
            _toolsFiltersTabStateReporter = toolsFiltersTabStateReporter;
            TypeName = typeName.Translate();
            Type = type;

            // ThreadOption.UIThread runs the handler on the UI thread, and false asks Prism to
            // hold the subscriber weakly, so this subscription alone does not keep the tab alive.
            eventAggregator.GetEvent<HistogramVisibilityChangedEvent>().Subscribe(OnHistogramVisibilityChanged, ThreadOption.UIThread, false);
            // Forwarded to the virtual OnCurrentLayerChanged, which does nothing unless a subclass
            // overrides it.
            _composerStorage.CurrentLayerChanged += OnCurrentLayerChanged;
        }

        /// <summary>
        /// Instances built only through these constructors have no dispatcher, storage or
        /// reporters, so the histogram properties need the full constructor.
        /// </summary>
        public BaseEditTabViewModel(string typeName, ButtonType type) : this(typeName, type, typeName)
        {
        }

        public BaseEditTabViewModel(string typeName, ButtonType type, string backTitle)
        {
            // TypeName holds translated display text, while BackTitle keeps the raw string given,
            // which is typeName itself when no separate back title is passed.
            TypeName = typeName.Translate();
            BackTitle = backTitle;
            Type = type;
        }

        public ButtonType Type { get; }
        public virtual bool IsHighlighted { get; set; }
        public string BackTitle { get; }
        public event Action<bool>? VisibilityChanged;

        public virtual void SetCurrentLayer(LayerInfo layerInfo)
        {
        }

        public virtual async Task OnNavigateToModuleAsync(NavigationToViewEnum currentMode)
        {
            // The base version has no module work to do and finishes at once.
            await Task.CompletedTask.FreeContext();
        }

        public virtual void OnNavigateTo()
        {
            // Null-conditional because tabs built with the short constructors have no reporter, so
            // they report no navigation.
            _toolsFiltersTabStateReporter?.RaiseTabNavigated(Type);
        }

        public virtual void OnNavigateFrom()
        {
        }

        public virtual void SetShouldExpandCurrentFilter()
        {
        }

        protected void OnHighlightChanged()
        {
            // Does nothing when no handler is attached.
            HighlightChanged?.Invoke();
        }

        private void OnHistogramVisibilityChanged(bool isVisible) => HistogramIsVisible = isVisible;
        protected virtual void OnCurrentLayerChanged(CurrentLayerChangedEventArgs e) { }
    }
}
