/*
 * Keeps the Bokeh tool's mask tied to whether its Amount effect has been changed. On expand it
 * moves to the Filters module, settles the mask through EnableMasking and subscribes to document
 * loads, right-panel view changes, tools/filters tab changes, filter updates and Amount changes.
 * The first three of these collapse the tool, and the last two rerun EnableMasking. On collapse
 * the same handlers are removed. If the app is then in the tool's mask, Filters or Masking module,
 * it returns to Develop before the base collapse runs. Deleting the filter sends the user to
 * Masking.
 */
using System.Threading.Tasks;
using Common.Brush.ViewModels;
using Common.Core.Document;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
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
using Luminar.Filters.Models.Filters;

using Common.Infrastructure.ImageProcessing;

using Luminar.Filters.ViewModels.BaseEffects;

namespace Luminar.Filters.ViewModels.Filters
{
    public class BokehFilterViewModel : FilterViewModel
    {
        private readonly IDocumentStateReporter _documentStateReporter;
        private readonly IRightPanelStateReporter _rightPanelStateReporter;
        private readonly IToolsFiltersTabStateNotifier _toolsFiltersTabStateNotifier;
        /// <summary>
        /// Looked up once by name in the constructor; its IsValueChanged flag is what EnableMasking
        /// branches on.
        /// </summary>
        private readonly EffectModel _amountEffect;
        private readonly FilterModel _model;

        public BokehFilterViewModel(FilterModel filterModel, PaintBrushSettingsViewModel settingsViewModel,
            RadialSettingsViewModel radialSettingsViewModel, INavigationManager navigationManager,
            IInstrumentCollapser collapser, BaseBrushSettingsViewModel linearSettingsViewModel,
            IDocumentStateReporter documentStateReporter, IRightPanelStateReporter rightPanelStateReporter,
            IToolsFiltersTabStateNotifier toolsFiltersTabStateNotifier, BaseBrushSettingsViewModel horizonSettingsViewModel,
            IMaskNavigator maskNavigator, ICommonSettings commonSettings, IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
            IFreemiumFeatureHelper freemiumFeatureHelper, IApplicationInfo applicationInfo)
            : base(filterModel, settingsViewModel, radialSettingsViewModel, navigationManager,
                collapser, linearSettingsViewModel, horizonSettingsViewModel,
                maskNavigator, commonSettings, featuresDiscoverabilityHelper, freemiumFeatureHelper, applicationInfo)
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
            // The tool's brush opens from its masking module, which the tools panel does not enter.
            NavigationManager.NavigateToModuleAsync(NavigationToViewEnum.Filters);
            EnableMasking();
            // Each handler added here is removed in FinishCollapseAsync, so the two lists must
            // stay matched or handlers stack up across repeated expand and collapse.
            _documentStateReporter.NewLoadStarted += OnDocumentLoadStarted;
            _rightPanelStateReporter.CurrentViewChanged += OnCurrentViewChanged;
            _toolsFiltersTabStateNotifier.TabChanged += OnTabChanged;
            _model.FilterUpdated += OnFilterUpdated;
            _amountEffect.ValueChanged += OnEffectValueChanged;
        }

        protected override async void DeleteCommandExecute()
        {
            base.DeleteCommandExecute();
            await NavigationManager.NavigateToModuleAsync(NavigationToViewEnum.Masking);
        }

        protected override async Task FinishCollapseAsync()
        {
            // Handlers come off before the navigation below, so a view change caused by going to
            // Develop can't reach OnCurrentViewChanged and start another collapse.
            _documentStateReporter.NewLoadStarted -= OnDocumentLoadStarted;
            _rightPanelStateReporter.CurrentViewChanged -= OnCurrentViewChanged;
            _toolsFiltersTabStateNotifier.TabChanged -= OnTabChanged;
            _model.FilterUpdated -= OnFilterUpdated;
            _amountEffect.ValueChanged -= OnEffectValueChanged;

            // Closed from any module it moves to (its brush's, or one with no view of its own, which
            // leaves the brush shown), the tool returns to Develop.
            if (NavigationManager.IsCurrentModule(MaskMode) || NavigationManager.IsCurrentModule(NavigationToViewEnum.Filters) ||
                NavigationManager.IsCurrentModule(NavigationToViewEnum.Masking))
            {
                await NavigationManager.NavigateToModuleAsync(NavigationToViewEnum.Develop);
            }

            await base.FinishCollapseAsync();
        }

        protected override void EnableMasking()
        {
            // Nothing happens while collapsed or during a reset, so Amount changes made by a reset
            // don't move the user between modules.
            if (!IsCollapsed && !IsResetInProgress)
            {
                // Amount changed: the mask is enabled and shown, but only if the user is already
                // in Masking or Filters; elsewhere nothing is done.
                if (_amountEffect.IsValueChanged)
                {
                    if (NavigationManager.IsCurrentModule(NavigationToViewEnum.Masking) ||
                        NavigationManager.IsCurrentModule(NavigationToViewEnum.Filters))
                    {
                        base.EnableMasking();
                        _model.ShowHideMask(true);
                    }
                }
                else
                {
                    // Amount untouched: unless the user is in Masking, a filter that has an edit
                    // id goes back to Filters with its mask hidden; a filter with no edit id is
                    // left as it is.
                    if (!NavigationManager.IsCurrentModule(NavigationToViewEnum.Masking) &&
                        !string.IsNullOrEmpty(_model.EditId))
                    {
                        NavigationManager.NavigateToModuleAsync(NavigationToViewEnum.Filters);
                        _model.ShowHideMask(false);
                    }
                }
            }
        }


        /// <summary>
        /// Any right-panel view change, new document load or tab switch closes the tool; the
        /// collapse task is not awaited here.
        /// </summary>
        private void OnCurrentViewChanged(IView view) =>
            CollapseAsync().DontAwaitLogError();

        private void OnDocumentLoadStarted(Task<IImageDocument> task) =>
            CollapseAsync().DontAwaitLogError();

        private void OnTabChanged() =>
            CollapseAsync().DontAwaitLogError();
        
        private void OnEffectValueChanged()
        {
            EnableMasking();
        }

        private void OnFilterUpdated()
        {
            EnableMasking();
        }
    }
}
