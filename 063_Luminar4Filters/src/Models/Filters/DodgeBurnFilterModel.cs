/*
 * Drives a brush-painted dodge/burn filter whose single Amount effect decides whether its mask
 * settings item is enabled. On load (SetDTO) and on each effect update, the mask item is enabled
 * only when the value is non-zero, and an untouched Amount is shown as 100. While expanded, the
 * model listens to brush mouse enter/leave to show or hide the mask and mirrors brush-mode changes
 * into the mask item. It also opens a local brush history, which OnFinishedCollapse closes.
 * GetFilterItems appends the mask item and a margin item after the base items.
 */
using Common.Brush.ViewModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.ImageView;
using Common.Core.Models.Instruments.Settings;
using Common.Filters.Interfaces;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.mMisc;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.Models.Heals;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.Base;
using Luminar.Filters.ViewModels.BaseEffects;
using MiplWrapper;
using Prism.Events;

namespace Luminar4.Filters.Models.Filters
{
    public class DodgeBurnFilterModel : FilterModel
    {
        #region constants

        private const string AmountEffectName = "Amount";

        /// <summary>
        /// Used when the stored Amount has not been changed, both when a DTO is loaded and before
        /// mask editing starts.
        /// </summary>
        private const int DefaultAmount = 100;

        #endregion constants

        private readonly IBrushStateReporter _brushStateReporter;

        private readonly DodgeBurnMaskFilterItemViewModel _maskSettings;
        private readonly IBrushHistoryManager _brushHistoryManager;

        private readonly EffectModel _amount;

        /// <summary>
        /// The constructor attaches OnBrushModeChanged once, to this initial settings instance.
        /// </summary>
        protected override InstrumentBrushSettings Settings { get; set; } = new DodgeBurnBrushSettings();

        public override bool IsMaskingEnabled => false;

        public override bool AllowsSplitCompare => false;

        #region constructors 

        public DodgeBurnFilterModel(
            IFilterDTO filter,
            IEffectsFactory effectsFactory,
            PaintBrushSettingsViewModel brushSettingsViewModel,
            IBrushStateReporter brushStateReporter,
            IEditsManager editsManager,
            IMaskManager maskManager,
            IFiltersAvailabilityProvider filtersAvailabilityProvider,
            IEventAggregator eventAggregator,
            IBrushHistoryManager brushHistoryManager,
            IDescriptionInfoProvider descriptionInfoProvider,
            IFreemiumFeatureHelper freemiumFeaturesHelper)
            : base(filter, effectsFactory, editsManager, maskManager, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider, freemiumFeaturesHelper)
        {
            _brushHistoryManager = brushHistoryManager;

            _brushStateReporter = brushStateReporter;
           
            _maskSettings = new DodgeBurnMaskFilterItemViewModel(brushSettingsViewModel);

            // Looked up once; later DTO loads update this same EffectModel through UpdateModel
            // rather than replacing it.
            _amount = GetEffect(AmountEffectName);

            Settings.BrushModeChanged += OnBrushModeChanged;
        }

        public override void SetDTO(IFilterDTO filter)
        {
            base.SetDTO(filter);

            _amount.UpdateModel(filter.GetEffect(AmountEffectName), DefaultAmount);
            // Only the visual value is set for an untouched Amount, and the enable check below
            // reads Value, whatever Value holds after this.
            if (!_amount.IsValueChanged)
            {
                _amount.SetVisualValue(DefaultAmount);
            }

            _maskSettings.IsEnabled = _amount.Value != 0;
        }

        public override void UpdateEffect(IEffectDTO effect)
        {
            base.UpdateEffect(effect);

            // Uses the incoming effect's value whatever its name; Amount is the only effect this
            // model looks up.
            _maskSettings.IsEnabled = effect.Value != 0;
        }

        public override void StartExpand()
        {
            _brushStateReporter.MouseEnter += OnBrushMouseEnter;
            _brushStateReporter.MouseLeave += OnBrushMouseLeave;

            // Aligns the mask item and the brush options with the mode selected now, before the
            // base expansion runs.
            _maskSettings.SetCurrentBrushMode(BrushSettings.SelectedBrushMode);
            _maskSettings.BrushSettingsViewModel.UpdateSelectedOption(BrushSettings.SelectedBrushMode);
            base.StartExpand();

            // Opens a local brush history for painting while expanded; OnFinishedCollapse closes
            // it.
            _brushHistoryManager.StartLocalHistory();
        }

        public override void OnDeleted()
        {
            _brushHistoryManager.StartLocalHistory();
            base.OnDeleted();
        }

        public override void StartCollapse()
        {
            base.StartCollapse();
            // Brush mouse handlers are detached only after the base collapse has run; the
            // mode-change handler stays attached.
            _brushStateReporter.MouseEnter -= OnBrushMouseEnter;
            _brushStateReporter.MouseLeave -= OnBrushMouseLeave;
        }

        public override void OnFinishedCollapse()
        {
            // Closes the local history that StartExpand opened; the base OnFinishedCollapse is not
            // called here.
            _brushHistoryManager.FinishLocalHistory();
        }

        // build ui components viewmodels from models
        public override List<IFilterItem> GetFilterItems()
        {
            List<IFilterItem> filters = base.GetFilterItems();
            filters.Add(_maskSettings);
            // Resulting order: base items, then the mask settings, then the margin item.
            filters.Add(new MarginItemViewModel(MarginItemsEnum.Around));
            return filters;
        }

        #endregion constructors 

        public override void PrepareModelForEditMask()
        {
            base.PrepareModelForEditMask();
            // If the user never changed Amount, the default 100 is written into the effect before
            // mask editing.
            if (!_amount.IsValueChanged)
            {
                _amount.UpdateValue(DefaultAmount, false, false);
            }
        }

        private void OnBrushModeChanged(BrushModeEnum mode)
        {
            _maskSettings.SetCurrentBrushMode(mode);
        }

        private void OnBrushMouseLeave()
        {
            // Leaving the brush area hides the mask overlay, and entering shows it again.
            ShowHideMask(false);
        }

        private void OnBrushMouseEnter()
        {
            ShowHideMask(true);
        }
    }
}
