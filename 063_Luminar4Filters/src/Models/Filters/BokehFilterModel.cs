/*
 * Builds the model for a bokeh filter that is enabled only when the current image's layer
 * detection reports a bokeh portrait. It disables masking and split compare and offers its own
 * brush mask settings item, which is enabled only while Amount differs from its default. Expanding
 * subscribes to the brush's mouse enter and leave, which show and hide the mask, and starts a
 * local brush history. Collapsing unsubscribes, and finishing the collapse ends that history.
 * Brush mode changes from the settings are mirrored into the mask settings item.
 */
using Common.Brush.ViewModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Core.Models.Instruments.Settings;
using Common.Filters.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Filters;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces.Filters;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.Models.Effects;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.Base;
using Luminar.Filters.ViewModels.BaseEffects;
using MiplWrapper;
using Prism.Events;
using System.Collections.Generic;
using Common.Core.Interfaces.Filters;

namespace Luminar4.Filters.Models.Filters
{
    public class BokehFilterModel : ConditionalEnabledFilterModel
    {
        private readonly IBrushStateReporter _brushStateReporter;
        private readonly BokehMaskFilterItemViewModel _maskSettings;
        private readonly EffectModel _amount;

        private readonly IImageComposerStorage _composerStorage;
        private readonly IBrushHistoryManager _brushHistoryManager;
        public override bool IsMaskingEnabled => false;
        public override bool AllowsSplitCompare => false;
        /// <summary>
        /// The brush settings object is created with the model, so the constructor can subscribe to
        /// its BrushModeChanged event.
        /// </summary>
        protected override InstrumentBrushSettings Settings { get; set; } = new BokehBrushSettings();

        public BokehFilterModel(
            IFilterDTO filter,
            IEffectsFactory effectsFactory,
            PaintBrushSettingsViewModel brushSettingsViewModel,
            IDispatcher dispatcher,
            IBrushStateReporter brushStateReporter,
            IEditsManager editsManager,
            IMaskManager maskManager,
            IImageComposerStorage composerStorage,
            IFiltersAvailabilityProvider filtersAvailabilityProvider,
            IEventAggregator eventAggregator,
            IBrushHistoryManager brushHistoryManager,
            IDescriptionInfoProvider descriptionInfoProvider,
            IFreemiumFeatureHelper freemiumFeaturesHelper) :
            base(
                filter, effectsFactory, composerStorage, dispatcher, editsManager, maskManager, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider, freemiumFeaturesHelper)
        {
            _brushStateReporter = brushStateReporter;
            _maskSettings = new BokehMaskFilterItemViewModel(brushSettingsViewModel);
            _amount = GetEffect("Amount");
            _composerStorage = composerStorage;
            _brushHistoryManager = brushHistoryManager;
            Settings.BrushModeChanged += OnBrushModeChanged;
        }

        /// <summary>
        /// After applying new filter data, re-derives whether the mask settings are usable from the
        /// Amount effect's changed state.
        /// </summary>
        public override void SetDTO(IFilterDTO filter)
        {
            base.SetDTO(filter);
            _maskSettings.IsEnabled = _amount.IsValueChanged;
        }

        /// <summary>
        /// Only updates to the Amount parameter change the mask settings' availability. Other
        /// effects pass straight through to the base.
        /// </summary>
        public override void UpdateEffect(IEffectDTO effect)
        {
            base.UpdateEffect(effect);
            if (effect.ParamName == "Amount")
            {
                _maskSettings.IsEnabled = effect.IsEffectChanged();
            }
        }

        /// <summary>
        /// Subscribes to mouse events and syncs the mask settings and brush options with the
        /// current brush mode before starting the local brush history and running the base expand.
        /// </summary>
        public override void StartExpand()
        {
            _brushStateReporter.MouseEnter += OnBrushMouseEnter;
            _brushStateReporter.MouseLeave += OnBrushMouseLeave;

            _maskSettings.SetCurrentBrushMode(BrushSettings.SelectedBrushMode);
            _maskSettings.BrushSettingsViewModel.UpdateSelectedOption(BrushSettings.SelectedBrushMode);
            _brushHistoryManager.StartLocalHistory();
            base.StartExpand();
        }

        /// <summary>
        /// Starts a local brush history before the base deletion runs.
        /// </summary>
        public override void OnDeleted()
        {
            _brushHistoryManager.StartLocalHistory();
            base.OnDeleted();
        }

        /// <summary>
        /// The mouse handlers removed here are exactly those added in StartExpand, so the mask
        /// stops reacting to the brush while collapsed.
        /// </summary>
        public override void StartCollapse()
        {
            base.StartCollapse();
            _brushStateReporter.MouseEnter -= OnBrushMouseEnter;
            _brushStateReporter.MouseLeave -= OnBrushMouseLeave;
        }

        /// <summary>
        /// Ends the local brush history that StartExpand began.
        /// </summary>
        public override void OnFinishedCollapse()
        {
            _brushHistoryManager.FinishLocalHistory();
        }

        /// <summary>
        /// Places the mask settings at position 2 and a spacing item at 3. This assumes the base
        /// list has at least two items, otherwise Insert throws.
        /// </summary>
        public override List<IFilterItem> GetFilterItems()
        {
            var filterItems = base.GetFilterItems();
            filterItems.Insert(2, _maskSettings);
            filterItems.Insert(3, new MarginItemViewModel(MarginItemsEnum.BokehAmountParameter3));
            return filterItems;
        }

        /// <summary>
        /// Returns false when any link from the composer storage to the layer detection is null.
        /// </summary>
        protected override bool GetEnabledCondition()
        {
            return _composerStorage?.CurrentImageComposer?.LayerDetection?.HasBokehPortrait() ?? false;
        }

        private void OnBrushModeChanged(BrushModeEnum mode)
        {
            _maskSettings.SetCurrentBrushMode(mode);
        }

        /// <summary>
        /// Hides the mask while the pointer is outside the brush area, and OnBrushMouseEnter shows
        /// it again.
        /// </summary>
        private void OnBrushMouseLeave()
        {
            ShowHideMask(isActive: false);
        }

        private void OnBrushMouseEnter()
        {
            ShowHideMask(isActive: true);
        }
    }
}
