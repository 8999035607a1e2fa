/*
 * Magic-light view model whose visibility follows paid-filter availability. Expanding enters
 * FilterMasking and, until collapse, listens to view, tab, filter and Amount changes and to
 * FilterMaskingTabUnloaded. Collapse undoes those subscriptions in FinishCollapseAsync.
 * EnableMasking switches by Amount's IsValueChanged. When it is set, masking opens through the
 * base class with the mask shown. When it is clear and an edit exists, the panel moves to
 * LocalAdjustmentMasking with the mask hidden.
 */
using System.Threading.Tasks;
using Common.Brush.ViewModels;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.FiltersCommandEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.ApplicationEnvironment;
using Common.RadialGradient.ViewModels;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.UI.ViewModels.BrushSettings;
using Common.Web.Interfaces;
using Luminar.Filters.Models;
using Prism.Events;
using Luminar.Filters.ViewModels.Buttons;

namespace Luminar.Filters.ViewModels.Filters
{
    public class MagicLightFilterViewModel : FilterViewModel
    {
        private readonly FilterModel _filterModel;
        private readonly IExtensionsManager _extensionsManager;
        private readonly IRightPanelStateReporter _rightPanelStateReporter;
        private readonly IToolsFiltersTabStateNotifier _toolsFiltersTabStateNotifier;
        private readonly IEventAggregator _eventAggregator;
        private readonly EffectModel _amountEffect;
        private readonly INavigationManager _navigationManager;
        /// <summary>
        /// Token returned by the Prism subscription, needed to unsubscribe in FinishCollapseAsync;
        /// unassigned until the first expand.
        /// </summary>
        private SubscriptionToken _maskingTabSubscriptionToken;

        /// <summary>
        /// Evaluated on each read; the paid-filters event raises a change so bindings re-read it.
        /// </summary>
        public override bool IsFilterVisible => _extensionsManager.IsFilterAvailable(FilterType);

        public MagicLightFilterViewModel(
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
            IApplicationInfo applicationInfo,
            IExtensionsManager extensionsManager) : base(
            filterModel,
            settingsViewModel,
            radialSettingsViewModel,
            navigationManager,
            collapser,
            linearSettingsViewModel,
            horizonSettingsViewModel,
            maskNavigator,
            commonSettings,
            featuresDiscoverabilityHelper,
            freemiumFeatureHelper,
            applicationInfo)
        {
            _filterModel = filterModel;
            _extensionsManager = extensionsManager;
            _rightPanelStateReporter = rightPanelStateReporter;
            _toolsFiltersTabStateNotifier = toolsFiltersTabStateNotifier;
            _eventAggregator = eventAggregator;
            _navigationManager = navigationManager;
            _amountEffect = _filterModel.GetEffect("Amount");
            // Bindings re-read IsFilterVisible whenever paid-filter availability changes.
            _extensionsManager.PaidFiltersAvailabilityChanged += () => RaisePropertyChanged(nameof(IsFilterVisible));
        }

        protected override void ExpandFinished()
        {
            base.ExpandFinished();
            // The tool's brush opens from its masking module, which the tools panel does not enter.
            _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.FilterMasking);
            // Runs right after the non-awaited navigation; the Amount, filter and masking-tab
            // handlers later check again.
            EnableMasking();
            _rightPanelStateReporter.CurrentViewChanged += OnCurrentViewChanged;
            _toolsFiltersTabStateNotifier.TabChanged += OnCurrentTabChanged;
            _filterModel.FilterUpdated += OnFilterUpdated;
            _amountEffect.ValueChanged += OnEffectValueChanged;
            // Unloading the masking tab re-runs EnableMasking through OnMaskingUnloaded.
            _maskingTabSubscriptionToken =
                _eventAggregator.GetEvent<FilterMaskingTabUnloaded>().Subscribe(OnMaskingUnloaded);
        }

        protected override async Task FinishCollapseAsync()
        {
            _rightPanelStateReporter.CurrentViewChanged -= OnCurrentViewChanged;
            _toolsFiltersTabStateNotifier.TabChanged -= OnCurrentTabChanged;
            // Removed by token, the same way the event was subscribed in ExpandFinished.
            _eventAggregator.GetEvent<FilterMaskingTabUnloaded>().Unsubscribe(_maskingTabSubscriptionToken);
            _filterModel.FilterUpdated -= OnFilterUpdated;
            _amountEffect.ValueChanged -= OnEffectValueChanged;

            // Closed from any module it moves to (its brush's, or one with no view of its own, which
            // leaves the brush shown), the tool returns to Develop.
            if (_navigationManager.IsCurrentModule(MaskMode) || _navigationManager.IsCurrentModule(NavigationToViewEnum.FilterMasking) ||
                _navigationManager.IsCurrentModule(NavigationToViewEnum.LocalAdjustmentMasking))
            {
                await _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.Develop);
            }

            await base.FinishCollapseAsync();
        }

        protected override void EnableMasking()
        {
            // Does nothing while the panel is collapsed or a reset is running.
            if (IsCollapsed || IsResetInProgress)
            {
                return;
            }

            // Switches on the effect's IsValueChanged flag, not on its numeric value.
            if (_amountEffect.IsValueChanged)
            {
                // The base masking step and showing the mask happen only from FilterMasking or
                // LocalAdjustmentMasking; in any other module this branch does nothing.
                if (_navigationManager.IsCurrentModule(NavigationToViewEnum.FilterMasking) ||
                    _navigationManager.IsCurrentModule(NavigationToViewEnum.LocalAdjustmentMasking))
                {
                    base.EnableMasking();
                    _filterModel.ShowHideMask(true);
                }
            }
            else if (!_navigationManager.IsCurrentModule(NavigationToViewEnum.FilterMasking) &&
                     !_navigationManager.IsCurrentModule(NavigationToViewEnum.LocalAdjustmentMasking) &&
                     !string.IsNullOrEmpty(_filterModel.EditId))
            {
                // Example: Amount's IsValueChanged is clear, Develop is current and the model has
                // an edit, so the panel navigates without awaiting and hides the mask. With no
                // edit, nothing happens.
                _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.LocalAdjustmentMasking);
                _filterModel.ShowHideMask(false);
            }
        }

        /// <summary>
        /// After the base delete, the panel returns to FilterMasking.
        /// </summary>
        protected override async void DeleteCommandExecute()
        {
            base.DeleteCommandExecute();
            await _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.FilterMasking);
        }

        /// <summary>
        /// A view or tab change collapses the panel; the task is not awaited and its errors are
        /// logged.
        /// </summary>
        private void OnCurrentViewChanged(IView view) => CollapseAsync().DontAwaitLogError();

        private void OnCurrentTabChanged() => CollapseAsync().DontAwaitLogError();

        private void OnEffectValueChanged() => EnableMasking();

        private void OnFilterUpdated() => EnableMasking();

        /// <summary>
        /// Re-checks masking when the masking tab unloads, since the current module may have
        /// changed.
        /// </summary>
        private void OnMaskingUnloaded()
        {
            EnableMasking();
        }
    }
}
