/*
 * Runs a brush-painted light filter whose brush panel switches between an adjustment tab and a
 * mask tab, each with its own brush settings object and saved brush preset. NavigateToMask swaps
 * in the masking settings, saving the adjustment preset before restoring the masking one.
 * NavigateToAdjustments does the reverse, but only when coming from the mask tab. While expanded,
 * brush mouse enter/leave show or hide the mask on the adjustment tab, mode changes from either
 * settings object reach the mask item, and a local brush history stays open until
 * OnFinishedCollapse. The mask item is enabled whenever the Amount effect counts as changed.
 */
using Common.Brush.ViewModels;
using Common.Core.Enums;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.ImageView;
using Common.Core.Models.Instruments.Settings;
using Common.Filters.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.mMisc;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.Base;
using Luminar.Filters.ViewModels.BaseEffects;
using MiplWrapper;
using Prism.Events;
using Common.Infrastructure.Interfaces.Managers;

namespace Luminar4.Filters.Models.Filters
{
    public class MagicLightsFilterModel : FilterModel
    {
        #region readonly fields
        private readonly IImageComposerStorage _imageComposerStorage;
        private readonly MagicLightMaskFilterItemViewModel _maskSettings;
        private readonly EffectModel _intensify;
        private readonly IBrushStateReporter _brushStateReporter;
        private readonly IBrushHistoryManager _brushHistoryManager;
        /// <summary>
        /// Adjustment-tab brush settings, which NavigateToAdjustments assigns to Settings.
        /// </summary>
        private readonly InstrumentBrushSettings _magicLightSettings = new BokehBrushSettings();
        /// <summary>
        /// Mask-tab brush settings, which NavigateToMask assigns to Settings.
        /// </summary>
        private readonly InstrumentBrushSettings _magicLightMaskingSettings = new InstrumentBrushSettings();
        /// <summary>
        /// Snapshot of the adjustment-tab preset, taken on entering the mask tab and restored on
        /// leaving it; null until the first NavigateToMask.
        /// </summary>
        private BrushPresetViewModel? _adjustmentSelectedOption;
        /// <summary>
        /// Preset for the mask tab. It is set to the default option on each expand and to the
        /// current option when leaving the mask tab.
        /// </summary>
        private BrushPresetViewModel? _maskingSelectedOption;
        private readonly INavigationManager _navigationManager;

        #endregion readonly fields

        #region constructors
        public MagicLightsFilterModel(
            IFilterDTO filter,
            IEffectsFactory effectsFactory,
            IEditsManager editsManager,
            IMaskManager maskManager,
            IImageComposerStorage imageComposerStorage,
            IFiltersAvailabilityProvider filtersAvailabilityProvider,
            IEventAggregator eventAggregator,
            IDescriptionInfoProvider descriptionInfoProvider,
            PaintBrushSettingsViewModel brushSettingsViewModel,
            IBrushStateReporter brushStateReporter,
            IBrushHistoryManager brushHistoryManager,
            INavigationManager navigationManager,
            IFreemiumFeatureHelper freemiumFeaturesHelper)
            : base(filter, effectsFactory, editsManager, maskManager, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider, freemiumFeaturesHelper)
        {
            _imageComposerStorage = imageComposerStorage;
            _brushStateReporter = brushStateReporter;
            _maskSettings = new MagicLightMaskFilterItemViewModel(brushSettingsViewModel);
            _brushHistoryManager = brushHistoryManager;
            _navigationManager = navigationManager;
            // The Amount effect, held under this name; SetDTO uses its changed state to enable the
            // mask item.
            _intensify = GetEffect("Amount");
        }

        #endregion constructors

        public override void StartExpand()
        {
            _brushStateReporter.MouseEnter += OnBrushMouseEnter;
            _brushStateReporter.MouseLeave += OnBrushMouseLeave;

            // Aligns the mask item and the brush options with the mode selected now, before the
            // base expansion.
            _maskSettings.SetCurrentBrushMode(BrushSettings.SelectedBrushMode);
            _maskSettings.BrushSettingsViewModel.UpdateSelectedOption(BrushSettings.SelectedBrushMode);

            // Handlers go on both settings objects, so mode changes reach the mask item whichever
            // tab is active; StartCollapse removes both.
            _magicLightSettings.BrushModeChanged += OnBrushModeChanged;
            _magicLightMaskingSettings.BrushModeChanged += OnBrushModeChanged;

            _brushHistoryManager.StartLocalHistory();
            // Each expansion resets the saved mask preset to the default, discarding any choice
            // from an earlier expansion.
            _maskingSelectedOption = _maskSettings.BrushSettingsViewModel.GetDefaultSelectedOption();

            base.StartExpand();
        }

        public override void OnDeleted()
        {
            _brushHistoryManager.StartLocalHistory();
            base.OnDeleted();
        }

        public override void StartCollapse()
        {
            base.StartCollapse();

            _magicLightSettings.BrushModeChanged -= OnBrushModeChanged;
            _magicLightMaskingSettings.BrushModeChanged -= OnBrushModeChanged;

            // Brush mouse handlers are detached only after the base collapse has run.
            _brushStateReporter.MouseEnter -= OnBrushMouseEnter;
            _brushStateReporter.MouseLeave -= OnBrushMouseLeave;

        }

        public override void OnFinishedCollapse()
        {
            // Closes the local history opened in StartExpand; the base OnFinishedCollapse is not
            // called.
            _brushHistoryManager.FinishLocalHistory();
        }

        // build ui components viewmodels from models
        public override List<IFilterItem> GetFilterItems()
        {
            var filterItems = base.GetFilterItems();
            filterItems.Insert(0, _maskSettings);
            // The mask settings go first and the margin item second, ahead of all base items.
            filterItems.Insert(1, new MarginItemViewModel(MarginItemsEnum.IntensifyMagicLight));
            return filterItems;
        }

        public override void SetDTO(IFilterDTO filter)
        {
            base.SetDTO(filter);
            // For example, a filter loaded with Amount untouched gets a disabled mask item.
            _maskSettings.IsEnabled = _intensify.IsValueChanged;
        }

        public override void UpdateEffect(IEffectDTO effect)
        {
            base.UpdateEffect(effect);
            // Only Amount updates change the mask item; other parameters leave it as it is.
            if (effect.ParamName == "Amount")
            {
                _maskSettings.IsEnabled = effect.IsEffectChanged();
            }
        }

        private void OnBrushModeChanged(BrushModeEnum mode)
        {
            _maskSettings.SetCurrentBrushMode(mode);
        }

        private void OnBrushMouseLeave()
        {
            // On the mask tab, brush mouse enter/leave leave mask visibility unchanged.
            if (!_maskSettings.BrushSettingsViewModel.IsMaskTab)
            {
                ShowHideMask(false);
            }
        }

        private void OnBrushMouseEnter()
        {
            if (!_maskSettings.BrushSettingsViewModel.IsMaskTab)
            {
                ShowHideMask(true);
            }
        }

        public override void NavigateToMask()
        {
            _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.AdjustmentView);
            Settings = _magicLightMaskingSettings;
            _maskSettings.BrushSettingsViewModel.IsMaskTab = true;
            // Order matters: the adjustment preset is cloned before the mask preset is selected,
            // or the saved snapshot would be the mask preset.
            _adjustmentSelectedOption = GetSelectedOption();
            _maskSettings.BrushSettingsViewModel.SetSelectedOption(_maskingSelectedOption);
            base.NavigateToMask();
        }
        public override void NavigateToAdjustments(int previousFilterTabIndex, int filterTabIndex)
        {
            _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.AdjustmentView);
            Settings = _magicLightSettings;

            // Presets are swapped only when leaving the mask tab; moving between adjustment tabs
            // keeps the current selection.
            if (_maskSettings.BrushSettingsViewModel.IsMaskTab)
            {
                // Saves the mask preset before restoring the adjustment one, mirroring
                // NavigateToMask.
                _maskingSelectedOption = GetSelectedOption();
                _maskSettings.BrushSettingsViewModel.IsMaskTab = false;

                // When the saved adjustment preset is null (nothing was selected when the mask tab
                // opened), the current selection stays.
                if (_adjustmentSelectedOption != null)
                {
                    _maskSettings.BrushSettingsViewModel.SetSelectedOption(_adjustmentSelectedOption);
                }
            }

            base.NavigateToAdjustments(previousFilterTabIndex, filterTabIndex);
        }

        private BrushPresetViewModel? GetSelectedOption()
        {
            // Returns a clone, so later edits to the selected preset do not alter the saved
            // snapshot. The result is null when nothing is selected or when the clone is not a
            // BrushPresetViewModel.
            return _maskSettings.BrushSettingsViewModel.SelectedOption?.Clone() as BrushPresetViewModel;
        }
    }
}
