using Common.Core.Interfaces;
using Common.Core.Models.History;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Interfaces.ViewModels;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Settings;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Settings;
using Prism.Events;

namespace Luminar.DAM.Core.Logics
{
    /// <summary>
    /// Takes the panels' visibility commands: it remembers the view navigated to, and opens and
    /// closes the search, telling the views each time.
    /// </summary>
    public class DAMPanelsVisibilityManager : IDAMPanelsVisibilityManager
    {
        protected readonly IEventAggregator _eventAggregator;
        protected readonly PanelsVisibiltyCommandManager _panelsVisibilityCommands;
        protected NavigationToViewEnum _currentModule;

        public DAMPanelsVisibilityManager(MainContainer mainContainer, ICommonSettings commonSettings, IDAMSettings damSettings,
            IPanelsVisibilitySettings panelsVisibilitySettings, INavigationManager navigationManager, IEventAggregator eventAggregator,
            IRightPanelNavigationModel rightPanelNavigationModel, IPluginHelper pluginHelper, ITopToolbarViewModel topToolbar,
            ILockedToolsHelper lockedToolsHelper, ILockedToolsDialog lockedToolsDialog, IToolsLocker toolsLocker, IRenderManager renderManager,
            ICompareSettingsViewModel compareSettingsViewModel, IImageOperationManager imageOperationManager, ILicenseChecker licenseChecker)
        {
            _eventAggregator = eventAggregator;
            _panelsVisibilityCommands = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().PanelsVisibilityCommands;
            // Added to the handlers, so the views that also listen to the command keep theirs.
            _panelsVisibilityCommands.SearchDialogVisibilityChange.ActionExecute += SearchDialogVisibilityChange;
        }

        public bool IsSearchVisible { get; private set; }

        public virtual void OnNavigateToModule(NavigationToViewEnum view)
        {
            _currentModule = view;
        }

        private void SearchDialogVisibilityChange()
        {
            IsSearchVisible = !IsSearchVisible;
            _eventAggregator.GetEvent<SearchDialogVisibilityChanged>().Publish(IsSearchVisible);
        }
    }
}
