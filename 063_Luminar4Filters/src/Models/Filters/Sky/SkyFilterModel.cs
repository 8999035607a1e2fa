/*
 * Base for filters that can be enabled only when the current image has a detected sky. Expanding
 * subscribes to the current image composer's DetectionChanged and checks at once; collapsing
 * unsubscribes. Each check reads the detection result, queues the applicability update on the
 * dispatcher and calls the OnHasSkyChanged hook on the calling thread. Both CanEnableFilter and
 * GetFilterApplicable report the stored _hasSky flag.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Filters;
using Luminar.Filters.Edits;
using Luminar.Filters.Models;
using Prism.Events;
using Common.Web.Interfaces;

namespace Luminar4.Filters.Models.Filters.Sky
{
    public abstract class SkyFilterModel : TextureFilterModel
    {
        #region Fields

        /// <summary>
        /// Written only in RaiseIsApplicableChanged, which CheckHasSky runs through the dispatcher,
        /// so the flag can lag behind the hook call.
        /// </summary>
        private bool _hasSky;
        private IImageComposerStorage _composerStorage;

        #endregion

        #region Properties

        public override bool CanEnableFilter
        {
            get { return _hasSky; }
        }
        protected IDispatcher Dispatcher { get; }

        #endregion

        #region Ctor

        protected SkyFilterModel(IFilterDTO filter, IEffectsFactory effectsFactory, IDispatcher dispatcher,
            IEditsManager editsManager, IMaskManager maskManager, IImageComposerStorage composerStorage,
            IFiltersAvailabilityProvider filtersAvailabilityProvider, IEventAggregator eventAggregator, 
            IDescriptionInfoProvider descriptionInfoProvider, IFreemiumFeatureHelper freemiumFeatureHelper)
            : base(filter, effectsFactory, editsManager, maskManager, filtersAvailabilityProvider,
                  eventAggregator, descriptionInfoProvider, freemiumFeatureHelper)
        {
            _composerStorage = composerStorage;
            Dispatcher = dispatcher;
        }

        #endregion

        #region Public methods

        public override void StartExpand()
        {
            // With no current composer there is no subscription and no check, and _hasSky keeps
            // its previous value.
            if (_composerStorage.CurrentImageComposer != null)
            {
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

        #endregion

        #region Private methods

        private void OnDetectionChanged()
        {
            CheckHasSky();
        }

        private void CheckHasSky()
        {
            // A null composer storage, composer or detection anywhere in the chain counts as no
            // sky.
            var hasSky = _composerStorage?.CurrentImageComposer?.LayerDetection?.HasSky() ?? false;
            // The dispatcher call is not awaited, so OnHasSkyChanged below may run before _hasSky
            // has the new value.
            Dispatcher.InvokeAsync(() => RaiseIsApplicableChanged(hasSky)).DontAwait();
            OnHasSkyChanged(hasSky);
        }

        /// <summary>
        /// Hook for subclasses; it gets the freshly detected value, not the stored flag.
        /// </summary>
        protected virtual void OnHasSkyChanged(bool hasSky)
        {
            
        }

        protected override bool GetFilterApplicable()
        {
            return _hasSky;
        }

        /// <summary>
        /// Stores the detected value and then raises the base notification with it.
        /// </summary>
        protected override void RaiseIsApplicableChanged(bool hasSky)
        {
            if (_hasSky != hasSky)
                _hasSky = hasSky;

            base.RaiseIsApplicableChanged(_hasSky);
        }

        #endregion
    }
}
