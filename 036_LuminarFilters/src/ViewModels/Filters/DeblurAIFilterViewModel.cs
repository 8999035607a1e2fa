/*
 * Adds Deblur AI behaviour on top of the shared filter panel. While the model's animation runs,
 * the filter reports itself unchanged and hides quick compare. Whether it is listed at all comes
 * from the extensions manager for this FilterType. Changes to animation state and to paid-filter
 * availability become property-change notifications, so bindings reread these values.
 */
using Common.Brush.ViewModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Core.Interfaces.Tools;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Logics;
using Common.Infrastructure.Interfaces.Managers;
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

namespace Luminar.Filters.ViewModels.Filters
{
    public class DeblurAIFilterViewModel : FilterViewModel
    {
        private readonly IExtensionsManager _extensionsManager;
        private readonly DeblurAIFilterModel _filterModel;
        
        /// <summary>
        /// Needs both a real change and no running animation; a changed filter mid-animation
        /// reports false.
        /// </summary>
        public override bool IsFilterChanged => GetModel().IsFilterChanged() && !_filterModel.IsAnimationEnabled;
        
        public override bool IsQuickCompareVisible => !_filterModel.IsAnimationEnabled;

        public override bool IsFilterVisible => _extensionsManager.IsFilterAvailable(FilterType);
        
        public DeblurAIFilterViewModel(FilterModel filterModel, PaintBrushSettingsViewModel settingsViewModel,
            RadialSettingsViewModel radialSettingsViewModel, INavigationManager navigationManager,
            IInstrumentCollapser collapser, BaseBrushSettingsViewModel linearSettingsViewModel,
            BaseBrushSettingsViewModel horizonSettingsViewModel, IMaskNavigator maskNavigator,
            ICommonSettings commonSettings, IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
            IFreemiumFeatureHelper freemiumFeatureHelper, IApplicationInfo applicationInfo, IExtensionsManager extensionsManager)
            : base(filterModel, settingsViewModel, radialSettingsViewModel, navigationManager, 
                collapser, linearSettingsViewModel, horizonSettingsViewModel, 
                maskNavigator, commonSettings, featuresDiscoverabilityHelper, freemiumFeatureHelper, applicationInfo)
        {
            _extensionsManager = extensionsManager;
            // IsFilterVisible is computed on each read, so it is re-raised whenever paid-filter
            // availability changes.
            _extensionsManager.PaidFiltersAvailabilityChanged += () => RaisePropertyChanged(nameof(IsFilterVisible));
            // The cast throws InvalidCastException if a FilterModel of another type is passed in.
            _filterModel = (DeblurAIFilterModel)filterModel;
            _filterModel.AnimationStateChanged += OnAnimationStateChanged;
        }

        /// <summary>
        /// Both overridden properties read IsAnimationEnabled, so both are re-raised together.
        /// </summary>
        private void OnAnimationStateChanged()
        {
            RaisePropertyChanged(nameof(IsFilterChanged));
            RaisePropertyChanged(nameof(IsQuickCompareVisible));
        }
    }
}
