/*
 * Keeps the water color filter's masking and module navigation in step with whether it is
 * expanded. Finishing expansion moves to the Filters module, tries EnableMasking, and subscribes
 * to document loads, right-panel view changes, tool tab changes, filter updates and the Amount
 * effect's value. FinishCollapseAsync removes those five handlers and returns to Develop when the
 * current module is the mask, Filters or Masking one. Any of the first three events collapses the
 * filter, and the last two rerun EnableMasking.
 */
using Common.Brush.ViewModels;
using Common.Core.Document;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure;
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
using System.Threading.Tasks;

namespace Luminar.Filters.ViewModels.Filters
{
    /// <summary>
    /// Logic of Water Color filter with project-specific behaviour
    /// </summary>
    public class WaterColorFilterViewModel : FilterViewModel
    {
        private readonly IDocumentStateReporter _documentStateReporter;
        private readonly IRightPanelStateReporter _rightPanelStateReporter;
        private readonly IToolsFiltersTabStateNotifier _toolsFiltersTabStateNotifier;
        private readonly EffectModel _amountEffect;
        private readonly FilterModel _model;

        /// <exclude />
        public WaterColorFilterViewModel(FilterModel filterModel, PaintBrushSettingsViewModel settingsViewModel, 
            RadialSettingsViewModel radialSettingsViewModel, INavigationManager navigationManager, 
            IInstrumentCollapser collapser, BaseBrushSettingsViewModel linearSettingsViewModel, 
            IDocumentStateReporter documentStateReporter, IRightPanelStateReporter rightPanelStateReporter, 
            IToolsFiltersTabStateNotifier toolsFiltersTabStateNotifier, BaseBrushSettingsViewModel horizonSettingsViewModel, 
            IMaskNavigator maskNavigator, ICommonSettings commonSettings, IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper, IFreemiumFeatureHelper freemiumFeatureHelper, IApplicationInfo applicationInfo) 
            : base(filterModel, settingsViewModel, radialSettingsViewModel, navigationManager, collapser, 
                linearSettingsViewModel, horizonSettingsViewModel, maskNavigator, commonSettings, featuresDiscoverabilityHelper, freemiumFeatureHelper, applicationInfo)
        {
            _documentStateReporter = documentStateReporter;
            _rightPanelStateReporter = rightPanelStateReporter;
            _toolsFiltersTabStateNotifier = toolsFiltersTabStateNotifier;
            _model = filterModel;
            // Looked up once by name; its IsValueChanged chooses the branch in EnableMasking, and
            // the same instance is used to subscribe and unsubscribe.
            _amountEffect = _model.GetEffect("Amount");
        }

        /// <exclude />
        protected override void ExpandFinished()
        {
            base.ExpandFinished();
            // The tool's brush opens from its masking module, which the tools panel does not enter.
            NavigationManager.NavigateToModuleAsync(NavigationToViewEnum.Filters);
            // Tries masking once on opening; later attempts come from the Amount and filter-update
            // handlers subscribed below.
            EnableMasking();
            // These subscriptions last only from ExpandFinished until FinishCollapseAsync, which
            // removes each one.
            _documentStateReporter.NewLoadStarted += OnDocumentLoadStarted;
            _rightPanelStateReporter.CurrentViewChanged += OnCurrentViewChanged;
            _toolsFiltersTabStateNotifier.TabChanged += OnTabStateChanged;
            _model.FilterUpdated += OnFilterUpdated;
            _amountEffect.ValueChanged += OnEffectValueChanged;
        }
         
        /// <exclude />
        protected override async void DeleteCommandExecute()
        {
            base.DeleteCommandExecute();
            // Runs after the base delete; because the method is async void, the caller does not
            // wait for this navigation.
            await NavigationManager.NavigateToModuleAsync(NavigationToViewEnum.Filters);
        }

        /// <exclude />
        protected override async Task FinishCollapseAsync()
        {
            // The handlers are removed before the navigation below, so a view change it raises
            // cannot reach OnCurrentViewChanged and ask for another collapse.
            _documentStateReporter.NewLoadStarted -= OnDocumentLoadStarted;
            _rightPanelStateReporter.CurrentViewChanged -= OnCurrentViewChanged;
            _toolsFiltersTabStateNotifier.TabChanged -= OnTabStateChanged;
            _model.FilterUpdated -= OnFilterUpdated;
            _amountEffect.ValueChanged -= OnEffectValueChanged;
            // Closed from any module it moves to (its brush's, or one with no view of its own, which
            // leaves the brush shown), the tool returns to Develop.
            if (NavigationManager.IsCurrentModule(MaskMode) || NavigationManager.IsCurrentModule(NavigationToViewEnum.Filters) ||
                NavigationManager.IsCurrentModule(NavigationToViewEnum.Masking))
            {
                await NavigationManager.NavigateToModuleAsync(NavigationToViewEnum.Develop);
            }

            // The base collapse runs only after any move to Develop has finished.
            await base.FinishCollapseAsync();
        }

        /// <exclude />
        protected override void EnableMasking()
        {
            // Nothing happens while collapsed or during a reset, so value changes raised while a
            // reset runs neither navigate nor enable masking.
            if (!IsCollapsed && !IsResetInProgress)
            {
                // If Amount has changed, masking is enabled only when the Filters or Masking
                // module is already current, with ShowHideMask(false). If Amount is unchanged and
                // an EditId is set outside Filters, the view moves to Masking, again with
                // ShowHideMask(false).
                if (_amountEffect.IsValueChanged)
                {
                    if (NavigationManager.IsCurrentModule(NavigationToViewEnum.Filters) || NavigationManager.IsCurrentModule(NavigationToViewEnum.Masking))
                    {
                        base.EnableMasking();
                        _model.ShowHideMask(false);
                    }
                }
                else
                {
                    if (!NavigationManager.IsCurrentModule(NavigationToViewEnum.Filters) && !string.IsNullOrEmpty(_model.EditId))
                    {
                        // Not awaited, so ShowHideMask runs as soon as the navigation call
                        // returns.
                        NavigationManager.NavigateToModuleAsync(NavigationToViewEnum.Masking);
                        _model.ShowHideMask(false);
                    }
                }
            }
        }

        private void OnCurrentViewChanged(IView view)
        {
            // The collapse task is handed to DontAwaitLogError and not awaited here; the load and
            // tab handlers below do the same.
            CollapseAsync().DontAwaitLogError();
        }

        private void OnDocumentLoadStarted(Task<IImageDocument> task)
        {
            CollapseAsync().DontAwaitLogError();
        }

        private void OnTabStateChanged()
        {
            CollapseAsync().DontAwaitLogError();
        }

        private void OnEffectValueChanged()
        {
            // Amount changes rerun the masking decision, which switches branches once
            // IsValueChanged flips.
            EnableMasking();
        }

        private void OnFilterUpdated()
        {
            EnableMasking();
        }
    }
}
