/*
 * Shows or hides the items of the RAW filter panel depending on whether the filter works on a raw
 * image, and keeps two header flags for raw mode and raw edit up to date. Both the model's
 * FilterUpdated event and CheckElementsVisibility cache IsFilterRaw and rerun the visibility pass,
 * first over the top-level items and then over each section's sub-items. The raw-mode flag follows
 * the model's HeaderChanged event. The raw-edit flag is read at construction and again whenever
 * the edits tab loads.
 */
using Common.Brush.ViewModels;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.RadialGradient.ViewModels;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.UI.ViewModels.BrushSettings;
using Common.Web.Interfaces;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.Models.Filters;
using Luminar.Filters.ViewModels.BaseEffects;
using System.Collections.Generic;

namespace Luminar.Filters.ViewModels.Filters
{
    /// <exclude />
    public class RAWFilterViewModel : FilterViewModel
    {
        private readonly RAWFilterModel _filterModel;
        /// <summary>
        /// Cached by OnFilterUpdated and read by SetSubItemsVisibility to choose the raw or non-raw
        /// pass; false until the first update.
        /// </summary>
        private bool _isRaw;
        /// <summary>
        /// Set only from HeaderChanged, so it stays false until the model raises that event.
        /// </summary>
        private bool _isRawMode;
        private bool _isRawEdit;

        /// <exclude />
        public override bool IsIndicateRawMode => _isRawMode;

        /// <exclude />
        public override bool IsIndicateRawEdit => _isRawEdit;

        /// <exclude />
        public RAWFilterViewModel(FilterModel filterModel, PaintBrushSettingsViewModel settingsViewModel, RadialSettingsViewModel radialSettingsViewModel, 
            INavigationManager navigationManager, IInstrumentCollapser collapser, BaseBrushSettingsViewModel linearSettingsViewModel, BaseBrushSettingsViewModel horizonSettingsViewModel, 
            IToolsFiltersTabStateNotifier tabStateNotifier, IMaskNavigator maskNavigator, ICommonSettings commonSettings, IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper, IFreemiumFeatureHelper freemiumFeatureHelper, IApplicationInfo applicationInfo) 
            : base (filterModel, settingsViewModel, radialSettingsViewModel, navigationManager, collapser, linearSettingsViewModel, horizonSettingsViewModel, maskNavigator, commonSettings, featuresDiscoverabilityHelper, freemiumFeatureHelper, applicationInfo)
        {
            _filterModel = (RAWFilterModel)filterModel;
            _filterModel.FilterUpdated += OnFilterUpdated;
            _filterModel.HeaderChanged += OnHeaderChanged;
            // None of the three subscriptions made here is removed in this class.
            tabStateNotifier.EditsTabLoaded += UpdateEditHeader;
            // Read once now so the raw-edit header is correct before the edits tab first loads.
            UpdateEditHeader();
        }

        private void OnHeaderChanged()
        {
            _isRawMode = _filterModel.GetIsRawMode();
            RaisePropertyChanged(nameof(IsIndicateRawMode));
        }

        private void UpdateEditHeader()
        {
            _isRawEdit = _filterModel.IsEditRaw();
            RaisePropertyChanged(nameof(IsIndicateRawEdit));
        }

        /// <exclude />
        public override void CheckElementsVisibility()
        {
            // Reads IsFilterRaw afresh instead of trusting the cached flag, so an outside request
            // always sees the model's current state.
            OnFilterUpdated();
        }

        private void OnFilterUpdated()
        {
            _isRaw = _filterModel.IsFilterRaw;
            SetFilterItemsVisibility();
        }

        /// <exclude />
        protected virtual void SetFilterItemsVisibility()
        {
            // Items is copied into a List because the passes take a List and use Exists over it,
            // and because a copy is not affected by later changes to Items.
            SetSubItemsVisibility(new List<IFilterItem>(Items));
            // The items of a section (an expandable group) get the same pass.
            foreach (var filterItem in Items)
            {
                // Items with no sub-items are skipped, so only sections get this second pass.
                var subItems = filterItem.GetSubItems();
                if (subItems.Count > 0)
                {
                    SetSubItemsVisibility(subItems);
                }
            }
        }

        /// <exclude />
        protected override void StartExpand()
        {
            base.StartExpand();
            // Raised so that bindings re-read IsMaskingVisible on every expand.
            RaisePropertyChanged(nameof(IsMaskingVisible));
        }

        /// <exclude />
        protected virtual void SetFilterItemVisibility(IFilterItem filterItem)
        {
            // Only asks the item to refresh its own elements; it does not set the item's own
            // visibility.
            filterItem.CheckVisibilityElements();
        }

        /// <exclude />
        protected void SetSubItemsVisibility(List<IFilterItem> subItems)
        {
            if (_isRaw)
            {
                SetSubItemsVisibilityForRaw(subItems);
                return;
            }
            SetSubItemsVisibilityForNonRaw(subItems);
        }

        private void SetSubItemsVisibilityForNonRaw(List<IFilterItem> subItems)
        {
            // True only while the previous item was a hidden raw item; any non-raw item resets it.
            var prevWasRawEffect = false;
            foreach (var filterItem in subItems)
            {
                // Each item refreshes its own elements before its own visibility is decided, in
                // both passes.
                filterItem.CheckVisibilityElements();

                if (filterItem.IsRaw)
                {
                    filterItem.SetIsVisible(false);
                    prevWasRawEffect = true;
                }
                else
                {
                    // For example, [raw slider, margin, slider] gives hidden, hidden, shown; in
                    // [raw slider, margin, margin] only the first margin is hidden, because the
                    // flag is cleared after it.
                    if (prevWasRawEffect && filterItem is MarginItemViewModel)
                    {
                        //do not show margin if it is placed right after hidden raw effect
                        filterItem.SetIsVisible(false);
                    }
                    else
                    {
                        filterItem.SetIsVisible(true);
                    }

                    prevWasRawEffect = false;
                }
            }
        }

        /// <summary>
        /// Raw image: raw items and margins are always shown, and items that are neither a margin,
        /// a slider nor an effect keep their current visibility.
        /// </summary>
        private void SetSubItemsVisibilityForRaw(List<IFilterItem> subItems)
        {
            foreach (var filterItem in subItems)
            {
                filterItem.CheckVisibilityElements();

                // Raw items are handled first, so the slider check below only ever applies to
                // non-raw sliders.
                if (filterItem.IsRaw)
                {
                    filterItem.SetIsVisible(true);
                    continue;
                }

                if (filterItem is MarginItemViewModel)
                {
                    filterItem.SetIsVisible(true);
                    continue;
                }

                // A slider for other layers is hidden where a raw slider of the same caption
                // stands for it.
                var slider = filterItem as SliderViewModel;
                if (slider != null)
                {
                    // For example, a non-raw slider captioned X is hidden when a raw slider
                    // captioned X is in the same list, and shown otherwise; captions must match
                    // exactly as strings.
                    filterItem.SetIsVisible(!subItems.Exists(x => x is SliderViewModel raw && raw.IsRaw && raw.Caption == slider.Caption));
                    continue;
                }

                var effectViewModel = filterItem as BaseEffectViewModel;
                if (effectViewModel != null)
                {
                    // An effect is hidden when the same list holds a raw slider with its caption,
                    // or any TripleButtonViewModel at all; the loop visits every item even after a
                    // match.
                    var shouldHide = false;
                    foreach (var secondFilterItem in subItems)
                    {
                        var sliderViewModel = secondFilterItem as SliderViewModel;
                        if (sliderViewModel != null && sliderViewModel.Caption == effectViewModel.Caption && sliderViewModel.IsRaw)
                        {
                            shouldHide = true;
                        }

                        if (secondFilterItem is TripleButtonViewModel)
                        {
                            shouldHide = true;
                        }
                    }
                    
                    filterItem.SetIsVisible(!shouldHide);
                }
            }
        }
    }
}
