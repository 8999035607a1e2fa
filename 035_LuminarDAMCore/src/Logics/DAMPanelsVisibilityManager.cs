using Common.Core.Interfaces;
using Common.Core.Models.History;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.PanelsVisibility;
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
    /// Takes the panels' visibility commands: it remembers the view navigated to, opens and
    /// closes the search, shows and hides the film strip (the gallery) and all the panels at once,
    /// and switches the right panel to the library or edit panel, telling the views each time.
    /// </summary>
    public class DAMPanelsVisibilityManager : IDAMPanelsVisibilityManager
    {
        protected readonly IEventAggregator _eventAggregator;
        protected readonly PanelsVisibiltyCommandManager _panelsVisibilityCommands;
        protected NavigationToViewEnum _currentModule;
        private readonly IRightPanelNavigationModel _rightPanelNavigation;
        private bool _isFilmStripVisible = true;
        private bool _isRightPanelVisible = true;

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
            _rightPanelNavigation = rightPanelNavigationModel;
            _panelsVisibilityCommands.FilmStripVisibilityChange.ActionExecute = () => SetFilmStripVisible(!_isFilmStripVisible);
            _panelsVisibilityCommands.PanelsVisibilityChange.ActionExecute = PanelsVisibilityChange;
            _panelsVisibilityCommands.LibraryPanelVisibilityChange.ActionExecute = _panelsVisibilityCommands.ShowLibrary.Execute;
            _panelsVisibilityCommands.EditPanelVisibilityChange.ActionExecute = _panelsVisibilityCommands.ShowEdit.Execute;
            _panelsVisibilityCommands.InfoPanelVisibilityChange.ActionExecute = InfoPanelVisibilityChange;
            _eventAggregator.GetEvent<RightPanelVisibilityChanged>().Subscribe(isVisible => _isRightPanelVisible = isVisible, ThreadOption.PublisherThread, true);
        }

        public bool IsSearchVisible { get; private set; }

        public virtual void OnNavigateToModule(NavigationToViewEnum view)
        {
            _currentModule = view;
            // Each module shows the strip as the user last left it.
            SetFilmStripVisible(_isFilmStripVisible);
        }

        private void SetFilmStripVisible(bool isVisible)
        {
            _isFilmStripVisible = isVisible;
            _eventAggregator.GetEvent<FilmStripVisibilityChanged>().Publish(isVisible);
        }

        /// <summary>
        /// While all the panels show, they are hidden; else they are all shown.
        /// </summary>
        private void PanelsVisibilityChange()
        {
            bool isVisible = !(_isFilmStripVisible && _isRightPanelVisible);
            if (_isRightPanelVisible != isVisible)
            {
                _panelsVisibilityCommands.RightPanelVisibilityChange.Execute();
            }
            SetFilmStripVisible(isVisible);
        }

        /// <summary>
        /// The image's info sits in the library's right panel: outside the library it is opened
        /// there, in the library the panel is shown or hidden.
        /// </summary>
        private void InfoPanelVisibilityChange()
        {
            if (_rightPanelNavigation.IsCurrentMode(NavigationToViewRightPanelEnum.Library))
            {
                _panelsVisibilityCommands.RightPanelVisibilityChange.Execute();
            }
            else
            {
                _panelsVisibilityCommands.ShowLibrary.Execute();
            }
        }

        private void SearchDialogVisibilityChange()
        {
            IsSearchVisible = !IsSearchVisible;
            _eventAggregator.GetEvent<SearchDialogVisibilityChanged>().Publish(IsSearchVisible);
        }
    }
}
