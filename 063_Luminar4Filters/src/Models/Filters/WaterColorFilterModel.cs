/*
 * A brush-driven watercolor filter whose mask settings item is enabled only while the Amount
 * effect differs from its default. Masking and split compare are turned off. Expanding hooks brush
 * mouse enter and leave to show and hide the mask, syncs the brush mode and starts local brush
 * history, and the history ends when collapsing finishes. Brush mode changes from Settings are
 * passed to the mask settings item.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Brush.Interfaces;
using Common.Brush.ViewModels;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.ImageView;
using Common.Core.Models.Instruments.Settings;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Filters;
using Common.Filters.Interfaces;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.BaseEffects;
using Luminar.Filters.ViewModels.Base;
using Prism.Events;

namespace Luminar4.Filters.Models.Filters
{
    public class WaterColorFilterModel : ConditionalEnabledFilterModel
    {
        #region Private fields

        private readonly IBrushStateReporter _brushStateReporter;
        private readonly WaterColorMaskFilterItemViewModel _maskSettings;
        private readonly EffectModel _amount;
        private readonly IBrushHistoryManager _brushHistoryManager;

        #endregion

        #region Properties

        /// <summary>
        /// The constructor subscribes to this instance's BrushModeChanged.
        /// </summary>
        protected override InstrumentBrushSettings Settings { get; set; } = new BokehBrushSettings();

        public override bool IsMaskingEnabled
        {
            get { return false; }
        }

        public override bool AllowsSplitCompare
        {
            get { return false; }
        }

        #endregion

        #region Ctor
        public WaterColorFilterModel(IFilterDTO filter, IEffectsFactory effectsFactory,
           IImageComposerStorage composerStorage, PaintBrushSettingsViewModel brushSettingsViewModel, 
           IDispatcher dispatcher, IBrushStateReporter brushStateReporter,             
            IEditsManager editsManager, IMaskManager maskManager, 
            IFiltersAvailabilityProvider filtersAvailabilityProvider, IEventAggregator eventAggregator, 
            IBrushHistoryManager brushHistoryManager, IDescriptionInfoProvider descriptionInfoProvider,
            IFreemiumFeatureHelper freemiumFeaturesHelper)
            : base(filter, effectsFactory, composerStorage, dispatcher, editsManager, maskManager, 
                filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider, freemiumFeaturesHelper)
        {
            _brushStateReporter = brushStateReporter;
            _maskSettings = new WaterColorMaskFilterItemViewModel(brushSettingsViewModel);
            // Looked up once by name; SetDTO reads its changed state to enable the mask settings.
            _amount = GetEffect("Amount");
            _brushHistoryManager = brushHistoryManager;

            Settings.BrushModeChanged += OnBrushModeChanged;
        }

        #endregion

        #region Public methods

        public override void SetDTO(IFilterDTO filter)
        {
            base.SetDTO(filter);

            // Runs after the base has loaded the DTO, so the mask settings follow the new Amount
            // value.
            _maskSettings.IsEnabled = _amount.IsValueChanged;
        }

        public override void UpdateEffect(IEffectDTO effect)
        {
            base.UpdateEffect(effect);

            // Only the Amount parameter switches the mask settings; other effects leave it
            // unchanged.
            if (effect.ParamName == "Amount")
            {
                _maskSettings.IsEnabled = effect.IsEffectChanged();
            }
        }
        
        public override void StartExpand()
        {
            _brushStateReporter.MouseEnter += OnBrushMouseEnter;
            _brushStateReporter.MouseLeave += OnBrushMouseLeave;
            // The mask item and the brush settings view model are both set to the current brush
            // mode before the base expand runs.
            _maskSettings.SetCurrentBrushMode(BrushSettings.SelectedBrushMode);
            _maskSettings.BrushSettingsViewModel.UpdateSelectedOption(BrushSettings.SelectedBrushMode);
            _brushHistoryManager.StartLocalHistory();

            base.StartExpand();
        }

        public override void OnDeleted()
        {
            // Local brush history is started before the base deletion handling runs.
            _brushHistoryManager.StartLocalHistory();

            base.OnDeleted();
        }

        public override void StartCollapse()
        {
            base.StartCollapse();
            // The base collapse runs first, then the mouse handlers added in StartExpand are
            // removed.
            _brushStateReporter.MouseEnter -= OnBrushMouseEnter;
            _brushStateReporter.MouseLeave -= OnBrushMouseLeave;
        }

        public override void OnFinishedCollapse()
        {
            // Closes the local brush history opened in StartExpand.
            _brushHistoryManager.FinishLocalHistory();
        }

        public override List<IFilterItem> GetFilterItems()
        {
            var items = base.GetFilterItems();
            // The mask settings go first inside the first expandable item; if there is none, or
            // the list is null, nothing is added.
            var maskContainer = items?.FirstOrDefault(item => item is ExpandableFilterItemViewModel)
                as ExpandableFilterItemViewModel;
            maskContainer?.Items.Insert(0, _maskSettings);

            return items;
        }

        #endregion

        #region Overrides of ConditionalEnabledFilterModel

        protected override bool GetEnabledCondition()
        {
            // Always true, so the filter is never disabled by this condition.
            return true;
        }

        #endregion
        #region Private methods

        private void OnBrushModeChanged(MiplWrapper.BrushModeEnum mode)
        {
            _maskSettings.SetCurrentBrushMode(mode);
        }

        private void OnBrushMouseLeave()
        {
            // Leaving the brush area hides the mask, and entering it shows the mask again.
            ShowHideMask(false);
        }

        private void OnBrushMouseEnter()
        {
            ShowHideMask(true);
        }

        #endregion
    }

}
