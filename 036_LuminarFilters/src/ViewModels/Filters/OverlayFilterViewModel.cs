/*
 * Overlay filter panel that collapses and expands without animation. SetIsCollapsedAsync sets
 * IsCollapsed at once and returns an already completed task, and IsCollapsedWithAnimationCompleted
 * always reports false. All other behaviour, including construction, comes from FilterViewModel.
 */
using Common.Brush.ViewModels;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Managers;
using Common.RadialGradient.ViewModels;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.UI.ViewModels.BrushSettings;
using Common.Web.Interfaces;
using Luminar.Filters.Models;
using System.Threading.Tasks;

namespace Luminar.Filters.ViewModels.Filters
{
    /// <summary>
    /// Logic of Overlay filter with project-specific behaviour
    /// </summary>
    public class OverlayFilterViewModel : FilterViewModel
    {
        /// <exclude />
        public override bool IsCollapsedWithAnimationCompleted => false;
        
        /// <exclude />
        public OverlayFilterViewModel(FilterModel filterModel, PaintBrushSettingsViewModel settingsViewModel, RadialSettingsViewModel radialSettingsViewModel, 
            INavigationManager navigationManager, IInstrumentCollapser collapser, BaseBrushSettingsViewModel linearSettingsViewModel, BaseBrushSettingsViewModel horizonSettingsViewModel, 
            IMaskNavigator maskNavigator, ICommonSettings commonSettings, IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper, IFreemiumFeatureHelper freemiumFeatureHelper, IApplicationInfo applicationInfo) 
            : base (filterModel, settingsViewModel, radialSettingsViewModel, navigationManager, collapser, linearSettingsViewModel, horizonSettingsViewModel, maskNavigator, commonSettings, featuresDiscoverabilityHelper, freemiumFeatureHelper, applicationInfo)
        {
        }

        /// <exclude />
        protected override Task SetIsCollapsedAsync(bool isCollapsed)
        {
            // The base version of this step is not called, and nothing is awaited, so a caller
            // awaiting the collapse continues synchronously.
            IsCollapsed = isCollapsed;
            return Task.CompletedTask;
        }
    }
}
