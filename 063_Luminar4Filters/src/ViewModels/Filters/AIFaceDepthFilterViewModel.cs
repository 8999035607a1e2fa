/*
 * Filter view model for the AI face-depth tool that keeps the UI on the face-depth tab and
 * refreshes the model's light spots. This happens when the tool is opened, reset, or returns from
 * the masking tab. ExpandFinished navigates to the tab, starts local history, subscribes to
 * FilterMaskingTabUnloaded and refreshes. StartCollapse drops that subscription before the base
 * collapse. Reset and an explicit quick compare also send analytics events through the model.
 */
using Common.Brush.ViewModels;
using Common.Core.Interfaces.Instruments;
using Common.Core.ViewModels;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.FiltersCommandEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Helpers;
using Common.Infrastructure.Logics.Special;
using Common.RadialGradient.ViewModels;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.UI.Helpers;
using Common.UI.ViewModels.BrushSettings;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Luminar.Filters;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels;
using Luminar4.Filters.Models.Filters;
using Prism.Events;
using System;
using System.Threading.Tasks;

namespace Luminar4.Filters.ViewModels.Filters
{
    public class AIFaceDepthFilterViewModel : FilterViewModel
    {
        /// <summary>
        /// The same object as the base filter model, cast once so the face-depth-specific calls are
        /// available.
        /// </summary>
        private readonly AIFaceDepthFilterModel _filterModel;
        private readonly IRightPanelStateReporter _rightPanelStateReporter;
        private readonly IToolsFiltersTabStateNotifier _toolsFiltersTabStateNotifier;
        private readonly IEventAggregator _eventAggregator;

        public AIFaceDepthFilterViewModel(
            FilterModel filterModel,
            PaintBrushSettingsViewModel settingsViewModel,
            RadialSettingsViewModel radialSettingsViewModel,
            INavigationManager navigationManager,
            IInstrumentCollapser collapser,
            BaseBrushSettingsViewModel linearSettingsViewModel,
            BaseBrushSettingsViewModel horizonSettingsViewModel,
            IMaskNavigator maskNavigator,
            ICommonSettings commonSettings,
            IRightPanelStateReporter rightPanelStateReporter,
            IToolsFiltersTabStateNotifier toolsFiltersTabStateNotifier,
            IEventAggregator eventAggregator,
            IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
            IFreemiumFeatureHelper freemiumFeatureHelper,
            IApplicationInfo applicationInfo) :
            base(filterModel, settingsViewModel, radialSettingsViewModel, navigationManager, collapser, linearSettingsViewModel, horizonSettingsViewModel, maskNavigator, commonSettings, featuresDiscoverabilityHelper, freemiumFeatureHelper, applicationInfo)
        {
            // The cast throws InvalidCastException if any other FilterModel subclass is passed in.
            _filterModel = (AIFaceDepthFilterModel)filterModel;
            _rightPanelStateReporter = rightPanelStateReporter;
            _toolsFiltersTabStateNotifier = toolsFiltersTabStateNotifier;
            _eventAggregator = eventAggregator;
        }

        protected override void ExpandFinished()
        {
            base.ExpandFinished();
            NavigateToStudioLight();
            // Subscribed here and removed in StartCollapse, so the masking handler runs only
            // between expand and collapse.
            _eventAggregator.GetEvent<FilterMaskingTabUnloaded>().Subscribe(OnMaskingUnloaded);
            _filterModel.RefreshLightSpots();
        }

        protected override void StartCollapse()
        {
            // Unsubscribing before the base collapse means a masking-tab unload during collapse no
            // longer navigates back to the face-depth tab.
            _eventAggregator.GetEvent<FilterMaskingTabUnloaded>().Unsubscribe(OnMaskingUnloaded);
            base.StartCollapse();
        }

        protected override void DeleteCommandExecute()
        {
            // The base reset runs first; then the tab and local history are re-established and
            // light spots are recomputed for the reset state.
            base.DeleteCommandExecute();
            NavigateToStudioLight();
            _filterModel.RefreshLightSpots();
            _filterModel.SendAnalyticsEvent(AnalyticsEventsEnum.SkinDepthToolReset);
        }

        protected override void QuickCompareCommandExecute(bool? isQuickCompare)
        {
            base.QuickCompareCommandExecute(isQuickCompare);

            // Only an explicit true sends the shortcut event; false and null just pass through to
            // the base.
            if (isQuickCompare == true)
            {
                _filterModel.SendAnalyticsEvent(AnalyticsEventsEnum.SkinDepthToolCompareShortcut);
            }
        }

        protected override Task FinishCollapseAsync()
        {
            return base.FinishCollapseAsync();
        }

        /// <summary>
        /// Leaving the masking tab returns to the face-depth tab with freshly computed light spots.
        /// </summary>
        private void OnMaskingUnloaded()
        {
            NavigateToStudioLight();
            _filterModel.RefreshLightSpots();
        }

        private void NavigateToStudioLight()
        {
            // The navigation is not awaited, so StartLocalHistory runs as soon as navigation
            // starts rather than after it completes.
            NavigationManager.NavigateToModuleAsync(NavigationToViewEnum.FaceDepthFilterTab).DontAwait();
            _filterModel.StartLocalHistory();
        }
    }
}
