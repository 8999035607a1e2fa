/*
 * Keeps the enabled state of the effect named "Amount" in step with whether layer detection on the
 * current image composer reports a sky. When the filter panel starts expanding, the model
 * subscribes to the composer's DetectionChanged event and checks at once. When it starts
 * collapsing, it unsubscribes, so detection updates are followed only while the panel is open.
 * Each check reads HasSky through the composer storage and posts the result to the effect through
 * the dispatcher.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Filters;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.Models;
using Prism.Events;

namespace Luminar4.Filters.Models.Filters
{
    public class AIEnhanceFilterModel : FilterModel
    {
        private readonly IImageComposerStorage _composerStorage;
        private readonly EffectModel _skyEnhanceEffect;
        private readonly IDispatcher _dispatcher;

        public AIEnhanceFilterModel(IFilterDTO filter, IEffectsFactory effectsFactory, IDispatcher dispatcher,
            IEditsManager editsManager, IMaskManager maskManager, IImageComposerStorage composerStorage, IFiltersAvailabilityProvider filtersAvailabilityProvider,
            IEventAggregator eventAggregator, IDescriptionInfoProvider descriptionInfoProvider, IFreemiumFeatureHelper freemiumFeatureHelper) : base(filter,
                effectsFactory, editsManager, maskManager, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider, freemiumFeatureHelper)
        {
            _composerStorage = composerStorage;

            _skyEnhanceEffect = GetEffect("Amount");
            _dispatcher = dispatcher;
        }

        public override void StartExpand()
        {
            if (_composerStorage.CurrentImageComposer != null)
            {
                // Subscribing before the first check means a detection change that lands right
                // after it still triggers a fresh check.
                _composerStorage.CurrentImageComposer.DetectionChanged += OnDetectionChanged;
                CheckHasSky();
            }

            base.StartExpand();
        }

        public override void StartCollapse()
        {
            if (_composerStorage.CurrentImageComposer != null)
            {
                _composerStorage.CurrentImageComposer.DetectionChanged -= OnDetectionChanged;
            }

            base.StartCollapse();
        }

        private void OnDetectionChanged()
        {
            CheckHasSky();
        }

        private void CheckHasSky()
        {
            // A null storage, composer or detection yields false, so the effect is told it is
            // disabled until detection can answer.
            var hasSky = _composerStorage?.CurrentImageComposer?.LayerDetection?.HasSky() ?? false;
            // The raise is queued on the dispatcher instead of running on the calling thread, and
            // a missing effect is skipped by the null check.
            _dispatcher.InvokeAsync(() => _skyEnhanceEffect?.RaiseIsEnabledChanged(hasSky));
        }
    }
}
