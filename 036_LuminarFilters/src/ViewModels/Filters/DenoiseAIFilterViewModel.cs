/*
 * Extends the RAW filter panel for Denoise AI with an advice line placed first in its Items. The
 * line names a Low, Middle or High setting picked from the model's ImageISO value. The advice is
 * rebuilt whenever the model reports a new composer or a new current layer. A running animation
 * makes the filter report unchanged and hides quick compare, and visibility follows paid-filter
 * availability.
 */
using Common.Brush.ViewModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Core.Interfaces.Tools;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Logics;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Localizer;
using Common.Localizer.Helpers;
using Common.RadialGradient.ViewModels;
using Common.Settings.FeaturesDiscoverability;
using Common.UI.ViewModels.BrushSettings;
using Common.Web.Interfaces;
using Luminar.DAM.Infrastructure.Services.ExifTool;
using Luminar.Filters.Helpers;
using Luminar.Filters.Models;
using Luminar.Filters.Models.Filters;
using Luminar.Filters.ViewModels.BaseEffects;

using Common.Infrastructure.Interfaces;
using Common.Settings;

using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Events.EventArgs;

namespace Luminar.Filters.ViewModels.Filters
{
    public class DenoiseAIFilterViewModel : RAWFilterViewModel
    {
        public override bool IsFilterChanged => GetModel().IsFilterChanged() && !_filterModel.IsAnimationEnable;

        public override bool IsQuickCompareVisible => !_filterModel.IsAnimationEnable;

        public override bool IsFilterVisible => _extensionsManager.IsFilterAvailable(FilterType);

        #region variable

        /// <summary>
        /// Translated and handed to the recommendation item as is; the {0} slot is not filled here.
        /// </summary>
        private const string RecommendaionText = "Advice: use the {0} adjustment for this image";

        /// <summary>
        /// Level words are stored untranslated and translated each time GetRecommendation's result
        /// is used.
        /// </summary>
        private const string Low = "Low";
        private const string Middle = "Middle";
        private const string High = "High";

        private readonly IExtensionsManager _extensionsManager;
        private readonly DenoiseAIFilterModel _filterModel;
        private readonly FilterRecommendationViewModel _recommendationViewModel;

        #endregion


        public DenoiseAIFilterViewModel(FilterModel filterModel, PaintBrushSettingsViewModel settingsViewModel,
            RadialSettingsViewModel radialSettingsViewModel, INavigationManager navigationManager,
            IInstrumentCollapser collapser, BaseBrushSettingsViewModel linearSettingsViewModel,
            BaseBrushSettingsViewModel horizonSettingsViewModel, IToolsFiltersTabStateNotifier tabStateNotifier,
            IMaskNavigator maskNavigator, ICommonSettings commonSettings, IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
            IFreemiumFeatureHelper freemiumFeatureHelper, IApplicationInfo applicationInfo, IExtensionsManager extensionsManager)
            : base(filterModel, settingsViewModel, radialSettingsViewModel, navigationManager, collapser,
                linearSettingsViewModel, horizonSettingsViewModel, tabStateNotifier, maskNavigator, commonSettings, featuresDiscoverabilityHelper, freemiumFeatureHelper, applicationInfo)
        {
            _extensionsManager = extensionsManager;

            _filterModel = (DenoiseAIFilterModel)filterModel;
            // Both events rerun GetRecommendation and replace the advice text with its
            // translation.
            _filterModel.ComposerChanged += (s, e) => { ChangeRecommendation(); };

            _filterModel.CurrentLayerChanged += (s, e) => { ChangeRecommendation(); };
            _filterModel.AnimationStateChanged += OnAnimationStateChanged;

            _extensionsManager.PaidFiltersAvailabilityChanged += () => RaisePropertyChanged(nameof(IsFilterVisible));

            _recommendationViewModel = new FilterRecommendationViewModel(RecommendaionText.Translate(), GetRecommendation().Translate());
            // Index 0 puts the advice ahead of anything already in Items.
            Items.Insert(0, _recommendationViewModel);
        }

        private void ChangeRecommendation()
        {
            _recommendationViewModel.Recommendation = GetRecommendation().Translate();
        }

        private void OnAnimationStateChanged()
        {
            RaisePropertyChanged(nameof(IsFilterChanged));
            RaisePropertyChanged(nameof(IsQuickCompareVisible));
        }

        /// <summary>
        /// Maps ImageISO to a level: above 0 and below 1600 gives Low, 6400 and up gives High,
        /// anything else Middle. For example, 800 gives Low, while 1600 and 3200 give Middle and
        /// 6400 gives High. Zero or a negative value gives Middle, because the Low check needs a
        /// positive number.
        /// </summary>
        private string GetRecommendation()
        {
            string result = Middle;

            var isoImage = _filterModel.ImageISO;
            if (isoImage > 0f && isoImage < 1600)
            {
                result = Low;
            }

            if (isoImage >= 6400)
            {
                result = High;
            }

            return result;
        }
    }
}
