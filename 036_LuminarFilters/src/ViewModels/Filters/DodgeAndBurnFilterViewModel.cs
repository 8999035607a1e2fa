/*
 * Dodge-and-burn view model whose document-load, view, tab, filter and Amount subscriptions exist
 * only between ExpandFinished and FinishCollapseAsync, so its handlers run only while the panel is
 * open. EnableMasking is its single way into MaskMode. It checks that the panel is open, no reset
 * is running, Amount is nonzero and FilterMasking is the current module. Collapse removes the
 * subscriptions first, then leaves for Develop only if MaskMode is still current.
 */
using System.Threading.Tasks;
using Common.Brush.ViewModels;
using Common.Core.Document;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.RadialGradient.ViewModels;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.UI.ViewModels.BrushSettings;
using Common.Web.Interfaces;
using Luminar.Filters.Models;

namespace Luminar.Filters.ViewModels.Filters
{
    /// <summary>
    /// Dodge-and-burn panel. Expanding it enters the filter-masking module, where a nonzero Amount
    /// opens this filter's mask mode, its brush over the image; collapsing it leaves that brush
    /// for the editor. Leaving the view, changing tab or loading a document collapses it.
    /// </summary>
    public class DodgeAndBurnFilterViewModel : FilterViewModel
    {
        private readonly IDocumentStateReporter _documentStateReporter;
        private readonly IRightPanelStateReporter _rightPanelStateReporter;
        private readonly IToolsFiltersTabStateNotifier _toolsFiltersTabStateNotifier;
        /// <summary>
        /// Looked up once by the name "Amount"; its ValueChanged re-runs EnableMasking while the
        /// panel is open.
        /// </summary>
        private readonly EffectModel _amountEffect;
        private readonly FilterModel _model;

        public DodgeAndBurnFilterViewModel(
            FilterModel filterModel,
            PaintBrushSettingsViewModel settingsViewModel,
            RadialSettingsViewModel radialSettingsViewModel,
            INavigationManager navigationManager,
            IInstrumentCollapser collapser,
            BaseBrushSettingsViewModel linearSettingsViewModel,
            IDocumentStateReporter documentStateReporter,
            IRightPanelStateReporter rightPanelStateReporter,
            IToolsFiltersTabStateNotifier toolsFiltersTabStateNotifier,
            BaseBrushSettingsViewModel horizonSettingsViewModel,
            IMaskNavigator maskNavigator,
            ICommonSettings commonSettings,
            IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
            IFreemiumFeatureHelper freemiumFeatureHelper,
            IApplicationInfo applicationInfo) : base(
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
            _documentStateReporter = documentStateReporter;
            _rightPanelStateReporter = rightPanelStateReporter;
            _toolsFiltersTabStateNotifier = toolsFiltersTabStateNotifier;
            _model = filterModel;
            _amountEffect = _model.GetEffect("Amount");
        }

        protected override void ExpandFinished()
        {
            base.ExpandFinished();
            // Not awaited, so EnableMasking may run before the module switch completes; the later
            // Amount and filter-update handlers check again.
            NavigationManager.NavigateToModuleAsync(NavigationToViewEnum.FilterMasking);
            EnableMasking();
            _documentStateReporter.NewLoadStarted += OnDocumentLoadStarted;
            _rightPanelStateReporter.CurrentViewChanged += OnCurrentViewChanged;
            _toolsFiltersTabStateNotifier.TabChanged += OnTabChanged;
            _model.FilterUpdated += OnFilterUpdated;
            _amountEffect.ValueChanged += OnEffectValueChanged;
        }

        protected override async Task FinishCollapseAsync()
        {
            // Handlers are removed before the navigation below, so a view or tab change it raises
            // cannot start another collapse.
            _documentStateReporter.NewLoadStarted -= OnDocumentLoadStarted;
            _rightPanelStateReporter.CurrentViewChanged -= OnCurrentViewChanged;
            _toolsFiltersTabStateNotifier.TabChanged -= OnTabChanged;
            _model.FilterUpdated -= OnFilterUpdated;
            _amountEffect.ValueChanged -= OnEffectValueChanged;

            // If the user has already left this filter's mask mode for another module, the
            // collapse keeps them there.
            if (NavigationManager.IsCurrentModule(MaskMode))
            {
                await NavigationManager.NavigateToModuleAsync(NavigationToViewEnum.Develop);
            }

            await base.FinishCollapseAsync();
        }

        protected override void EnableMasking()
        {
            // Example: with the panel open in FilterMasking, Amount 0 leaves the module unchanged,
            // while Amount 25 navigates to MaskMode; the navigation is not awaited.
            if (!IsCollapsed && !IsResetInProgress && _amountEffect.Value != 0 &&
                NavigationManager.IsCurrentModule(NavigationToViewEnum.FilterMasking))
            {
                NavigationManager.NavigateToModuleAsync(MaskMode);
            }
        }

        /// <summary>
        /// Any view change, new document load or tab change collapses the panel; the task is not
        /// awaited and its errors are logged.
        /// </summary>
        private void OnCurrentViewChanged(IView view) => CollapseAsync().DontAwaitLogError();

        private void OnDocumentLoadStarted(Task<IImageDocument>? task) => CollapseAsync().DontAwaitLogError();

        private void OnTabChanged() => CollapseAsync().DontAwaitLogError();

        /// <summary>
        /// Amount and filter updates both re-check whether mask mode should open.
        /// </summary>
        private void OnEffectValueChanged() => EnableMasking();

        private void OnFilterUpdated() => EnableMasking();
    }
}
