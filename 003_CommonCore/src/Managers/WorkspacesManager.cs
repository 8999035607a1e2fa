/*
 * Saves, deletes, sets the default for and loads user workspaces through the workspace list. It
 * tells the UI when a save succeeds or a delete reports success, and the default and load calls
 * change the list without a UI notification.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Logics;
using Prism.Events;
using System;
using System.IO;

namespace Common.Core.Managers
{
    public class WorkspacesManager : IWorkspacesManager
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IUIController _uiController;
        private readonly IWorkspacesList _workspacesList;

        public WorkspacesManager(IUIController uiController, IWorkspacesList workspacesList)
        {
            _workspacesList = workspacesList;
            _uiController = uiController;
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
        }

        public string SaveWorkspace(string newWorkspaceName, IFiltersGroupDTO filtersGroup)
        {
            try
            {
                var newID = _workspacesList.Save(newWorkspaceName, filtersGroup);
                _uiController.RaiseWorkspacesListChanged();
                return newID;
            }
            catch (Exception x)
            {
                // Any ArgumentException, IOException or other SystemException turns into a null
                // id, with no UI notification. That covers most runtime exceptions, and only
                // exceptions outside SystemException are rethrown.
                if (x is ArgumentException || x is SystemException || x is IOException)
                    return null;
                else
                    throw;
            }
        }

        public void DeleteWorkspace(string workspaceId)
        {
            // The UI is notified only when Delete reports that something was removed.
            if (_workspacesList.Delete(workspaceId))
                _uiController.RaiseWorkspacesListChanged();
        }

        public void SetDefaultWorkspace(string workspaceId)
        {
            _workspacesList.SetDefaultWorkspaceId(workspaceId);
        }

        public void LoadUserWorkspaces()
        {
            _workspacesList?.LoadUserWorkspaces();
        }
    }
}
