/*
 * Turns on the neon animation the first time a value changes after the filter is expanded, unless
 * the free neon tab is active or the edit id was the last one to trigger it. While the animation
 * is on, the filter does not report itself as changed and quick compare is hidden. Expanding
 * attaches to the model's BeforeValueChanged and collapsing detaches. Finishing expansion
 * subscribes to the masking tab's unload event, and finishing collapse removes it using the token
 * stored between the two calls. Tab switches are reported to analytics with one label per tab.
 */
using Common.Brush.ViewModels;
using Common.Core.Interfaces.Instruments;
using Common.Enums.Analytics;
using Common.Infrastructure;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Events.FiltersCommandEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.RadialGradient.ViewModels;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.UI.ViewModels.BrushSettings;
using Common.Web.Interfaces;
using Luminar.Filters.Dto.Data;
using Luminar.Filters.Models;
using Luminar.Filters.Models.Filters;
using Prism.Events;
using System;
using System.Threading.Tasks;

namespace Luminar.Filters.ViewModels.Filters
{
    /// <summary>
    /// Neon filter that enables animation on the first value change
    /// </summary>
    public class NewNeonGlowFilterViewModel : FilterViewModel
    {
        /// <summary>
        /// Static, so shared by every instance, and only the last id that triggered is remembered:
        /// ids A, B, A trigger three times, while A, A triggers once.
        /// </summary>
        private static string _previousEditId;
        private readonly IEventAggregator _eventAggregator;
        private readonly NewNeonGlowFilterModel _filterModel;
        private SubscriptionToken _maskingTabSubscriptionToken;
        /// <summary>
        /// True from StartExpand until the animation is turned on.
        /// </summary>
        private bool _firstChange;

        /// <exclude />
        public override string AdjustmentsTabHeader => TranslatorExtension.Translate("Neon");

        /// <exclude />
        public override bool IsFilterChanged => GetModel().IsFilterChanged() && !_filterModel.IsAnimationEnable;

        /// <exclude />
        public override bool IsQuickCompareVisible => !_filterModel.IsAnimationEnable;

        /// <exclude />
        public NewNeonGlowFilterViewModel(FilterModel filterModel, PaintBrushSettingsViewModel settingsViewModel,
            RadialSettingsViewModel radialSettingsViewModel, INavigationManager navigationManager,
            IInstrumentCollapser collapser, BaseBrushSettingsViewModel linearSettingsViewModel,
            BaseBrushSettingsViewModel horizonSettingsViewModel, IMaskNavigator maskNavigator,
            ICommonSettings commonSettings, IEventAggregator eventAggregator,
            IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
            IFreemiumFeatureHelper freemiumFeaturesHelper, IApplicationInfo applicationInfo) :
            base(filterModel, settingsViewModel, radialSettingsViewModel, navigationManager, collapser,
                linearSettingsViewModel, horizonSettingsViewModel, maskNavigator, commonSettings,
                featuresDiscoverabilityHelper, freemiumFeaturesHelper, applicationInfo)
        {
            _filterModel = (NewNeonGlowFilterModel)filterModel;
            _eventAggregator = eventAggregator;
            // The animation state feeds IsFilterChanged and IsQuickCompareVisible, so each change
            // of it is passed on as property changes for both.
            _filterModel.AnimationStateChanged += OnAnimationStateChanged;
        }

        /// <exclude />
        protected override void StartExpand()
        {
            base.StartExpand();
            // Re-armed on every expand so that each session can trigger the animation once.
            _firstChange = true;
            _filterModel.BeforeValueChanged += OnValueChanged;
            // Called once directly so that bindings pick up the current animation state on
            // opening, before any event arrives.
            OnAnimationStateChanged();
        }

        private void OnValueChanged()
        {
            // If any condition fails, the handler stays attached and checks again on the next
            // change.
            if (_firstChange && !_filterModel.IsFreeNeonTab() && _filterModel.EditId != _previousEditId)
            {
                _filterModel.EnableAnimation();
                // Detaching here makes the trigger fire once per expansion; StartCollapse detaches
                // again, which has no effect once the handler is gone.
                _filterModel.BeforeValueChanged -= OnValueChanged;
                _firstChange = false;
                _previousEditId = _filterModel.EditId;
            }
        }

        private void OnAnimationStateChanged()
        {
            RaisePropertyChanged(nameof(IsFilterChanged));
            RaisePropertyChanged(nameof(IsQuickCompareVisible));
        }

        /// <exclude />
        protected override void StartCollapse()
        {
            // Detached before the base collapse, so a value change made while collapsing cannot
            // turn the animation on.
            _filterModel.BeforeValueChanged -= OnValueChanged;
            base.StartCollapse();
        }

        /// <exclude />
        protected override void ExpandFinished()
        {
            base.ExpandFinished();
            // The token is kept so FinishCollapseAsync can remove exactly this subscription.
            _maskingTabSubscriptionToken =
                _eventAggregator.GetEvent<FilterMaskingTabUnloaded>().Subscribe(OnMaskingUnloaded);
        }

        /// <exclude />
        protected override Task FinishCollapseAsync()
        {
            _eventAggregator.GetEvent<FilterMaskingTabUnloaded>().Unsubscribe(_maskingTabSubscriptionToken);
            return base.FinishCollapseAsync();
        }

        /// <exclude />
        protected override void CurrentTabChangedExecute()
        {
            // A tab index other than the three listed leaves the enum's default value as the
            // label.
            AnalyticsEventLabel analyticsEventLabel = default;
            switch (CurrentTabIndex)
            {
                case (int)NeonTabEnum.Strength:
                    analyticsEventLabel = AnalyticsEventLabel.NeonStrength;
                    break;
                case (int)NeonTabEnum.Color:
                    analyticsEventLabel = AnalyticsEventLabel.NeonColor;
                    break;
                case (int)NeonTabEnum.Adjustments:
                    analyticsEventLabel = AnalyticsEventLabel.NeonAdjust;
                    break;
            }

            SendAnalyticsEvent(AnalyticsEventsEnum.FilterTabChanged,
                analyticsEventLabel.GetDescription());
        }

        private void OnMaskingUnloaded()
        {
            // When the masking tab unloads, the model returns to the adjustments tab.
            _filterModel.NavigateToAdjustmentTab();
        }
    }
}
