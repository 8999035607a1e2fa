/*
 * Serves tutorial hints in two ways: it carries out navigation requests, and it turns user actions
 * reported by the UI into events that hints can wait for. Filter expansion and change hooks go
 * through the develop view model. That model arrives only when the locator raises DevelopCreated,
 * so until then those calls do nothing. Panel and gallery commands come from the shared command
 * mediator container when the executor is constructed. The HDR and SupresLocal filters, and
 * GenErase, are gated by license and extension checks. When access is missing, a shop is opened
 * instead.
 */
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.ViewModels;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.CommandManagers;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Infrastructure.ViewModels.Locators;
using Luminar.Styles.Models;
using Prism.Events;
using Unity;

namespace Luminar5.UI.Models.Tutorial
{
    public class HintExecutor : IHintExecutor
    {
        #region Private Fields

        private readonly IViewModelsLocator _viewModelsLocator;
        private readonly IRightPanelNavigationModel _rightPanelNavigationModel;
        private readonly ILayersPanelNavigationModel _layersPanelNavigationModel;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILicenseChecker _licenseChecker;
        private readonly IToolsLocker _toolsLocker;
        private readonly IExtensionsManager _extensionsManager;
        /// <summary>
        /// Null until the locator reports the develop view model through OnDevelopCreated.
        /// </summary>
        private IDevelopViewModel _developViewModel;
        private PanelsVisibiltyCommandManager _panelsVisibilityCommands;
        private readonly Luminar.DAM.Core.Mediators.IDAMCommandMediatorContainer _mediatorContainer;

        #endregion

        #region Public Events

        public event System.Action DevelopCreated;
        public event System.Action HookExport;
        public event System.Action HookBrush;
        public event System.Action<FilterType> HookMode;
        public event System.Action<string> SuggestedTemplateSelected;
        public event System.Action LayerSelected;
        public event System.Action GenEraseApplied;

        #endregion

        #region Constructors

        [InjectionConstructor]
        public HintExecutor(IViewModelsLocator viewModelsLocator, IRightPanelNavigationModel rightPanelNavigationModel, ILayersPanelNavigationModel layersPanelNavigationModel, IEventAggregator eventAggregator, ILicenseChecker licenseChecker, IToolsLocker toolsLocker, IExtensionsManager extensionsManager)
        {
            _viewModelsLocator = viewModelsLocator;
            _rightPanelNavigationModel = rightPanelNavigationModel;
            _layersPanelNavigationModel = layersPanelNavigationModel;
            _eventAggregator = eventAggregator;
            _licenseChecker = licenseChecker;
            _toolsLocker = toolsLocker;
            _extensionsManager = extensionsManager;
            // Subscribed before any hint runs, so a develop view model created later is still
            // captured.
            _viewModelsLocator.DevelopCreated += OnDevelopCreated;
            _panelsVisibilityCommands = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().PanelsVisibilityCommands;
            _mediatorContainer = CommandMediatorContainer.Instance.GetMediator<Luminar.DAM.Core.Mediators.IDAMCommandMediatorContainer>();
        }

        #endregion

        #region IHintExecutor impl

        public void NavigateToInstrument(NavigationToViewEnum viewMode)
        {
            // Fire-and-forget: the call returns before navigation completes.
            NavigationManager.Instance.NavigateToModuleAsync(viewMode).DontAwait();
        }

        public void NavigateToFilter(FilterType filterType, AnalyticsEventsEnum? analyticsEvent)
        {
            // Only these two filters are gated, and only without a subscription. Example: a
            // non-subscriber asking for HDR without the extension gets the extensions shop,
            // published with false, and no filter opens. A subscriber goes straight to expansion.
            if (!_licenseChecker.IsSubscription && (filterType == FilterType.HDR || filterType == FilterType.SupresLocal))
            {
                if (!_extensionsManager.IsFilterAvailable(filterType))
                {
                    _eventAggregator.GetEvent<ShowExtensionsShop>().Publish(false);
                    return;
                }
            }
            // Does nothing if the develop view model has not been created yet.
            _developViewModel?.ExpandFilter(filterType, analyticsEvent);
        }

        public void NavigateToExport()
        {
            // A missing ShowExport command makes this a no-op.
            _panelsVisibilityCommands.ShowExport?.Execute();
        }

        public void NavigateToTemplate()
        {
            _rightPanelNavigationModel.SetView(NavigationToViewRightPanelEnum.SuggestedTemplates);
        }

        public void NavigateToEdits()
        {
            // Tools are locked for the current composer before the edits view is shown.
            _toolsLocker.LockToolsForCurrentComposer(true);
            _rightPanelNavigationModel.ShowEditsView();
        }

        public void NavigateToAddLayer()
        {
            // Switches to the layers view only when it is not already active, then opens the
            // add-layer UI in both cases.
            if (!_rightPanelNavigationModel.IsCurrentMode(NavigationToViewRightPanelEnum.Layers))
                _rightPanelNavigationModel.SetView(NavigationToViewRightPanelEnum.Layers);
            _layersPanelNavigationModel.ShowAddLayer();
        }

        public void NavigateToGenErase()
        {
            // Any one of subscription, trial or the extension allows the GenErase view. Otherwise
            // the upgrade shop opens and its analytics event is sent.
            if (_licenseChecker.IsSubscription || _licenseChecker.IsTrial || _extensionsManager.IsGenEraseAvailable)
            {
                _mediatorContainer.GalleryCommands.NavigateToGenEraseView.ActionExecute.Invoke();
                return;
            }

            _eventAggregator.GetEvent<ShowUpgradeShop>().Publish();
            Analytics.Send(AnalyticsEventsEnum.opened_upgrade_shop_from_gen_erase);
        }


        /// <summary>
        /// These hook calls pass through to the develop view model and are ignored before it
        /// exists.
        /// </summary>
        public void HookUserChange(FilterType filterType, IUserAction userAction)
        {
            _developViewModel?.HookUserChange(filterType, userAction);
        }

        public void UnHookUserChange(FilterType filterType, IUserAction userAction)
        {
            _developViewModel?.UnHookUserChange(filterType, userAction);
        }


        /// <summary>
        /// These notification methods only relay to events. With no subscribers, the
        /// null-conditional invoke does nothing.
        /// </summary>
        public void InstrumentChanged(FilterType filterType)
        {
            HookMode?.Invoke(filterType);
        }

        public void BrushChanged()
        {
            HookBrush?.Invoke();
        }

        public void ExportFinished()
        {
            HookExport?.Invoke();
        }


        public void UserSelectSuggestedTemplate(string templateName)
        {
            SuggestedTemplateSelected?.Invoke(templateName);
        }

        public void UserSelectLayer()
        {
            LayerSelected?.Invoke();
        }

        public void UserApplyGenErase()
        {
            GenEraseApplied?.Invoke();
        }

        #endregion

        #region Private Members

        /// <summary>
        /// The field is stored before DevelopCreated is raised, so handlers can already hook
        /// changes or expand filters through this executor.
        /// </summary>
        private void OnDevelopCreated(IDevelopViewModel developViewModel)
        {
            _developViewModel = developViewModel;
            DevelopCreated?.Invoke();
        }

        #endregion
    }
}
