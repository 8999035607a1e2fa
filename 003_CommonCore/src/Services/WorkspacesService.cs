/*
 * Saves, applies, deletes and marks default the workspaces that hold a layer's filter group. A
 * private lock serialises saving, applying to a layer and setting the default. `SetWorkspace`
 * applies a workspace to the current layer, records the history step on a background task, and
 * leaves workspace screens for the Filters module. `SaveWorkspace` saves the current layer's
 * filter group and, if an ID comes back, applies the new workspace at once.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Managers;
using Common.Core.Models.History;
using Common.Infrastructure.Logics;
using Common.Localizer.Helpers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;

namespace Common.Core.Services
{
    public class WorkspacesService
    {
        /// <summary>
        /// Lock object shared by save, apply and set-default.
        /// </summary>
        private readonly object _syncObject = new object();
        private readonly IDispatcher _dispatcher;
        private readonly HistoryService _historyService;
        private readonly ILayersManager _layersManager;
        private readonly IWorkspacesManager _workspacesManager;
        private readonly IWorkspacesList _workspacesList;

        public WorkspacesService(
            IDispatcher dispatcher,
            HistoryService historyService,
            ILayersManager layersManager,
            IWorkspacesManager workspacesManager,
            IWorkspacesList workspacesList)
        {
            _dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
            _historyService = historyService ?? throw new ArgumentNullException(nameof(historyService));
            _layersManager = layersManager ?? throw new ArgumentNullException(nameof(layersManager));
            _workspacesManager = workspacesManager ?? throw new ArgumentNullException(nameof(workspacesManager));
            _workspacesList = workspacesList;
        }

        public string SaveWorkspace(IImageDocument document, string newWorkspaceName, CancellationToken cancellationToken)
        {
            // Returns null when there is no current layer; a null or empty ID from the manager is
            // returned without applying anything.
            string newWorkspaceId;
            lock (_syncObject)
            {
                var layer = document.CurrentLayer;
                if (layer == null)
                {
                    return null;
                }

                newWorkspaceId = _workspacesManager.SaveWorkspace(newWorkspaceName, layer.FiltersGroup);
            }

            if (!string.IsNullOrEmpty(newWorkspaceId))
            {
                // Runs after the lock is released; `SetWorkspace` takes the lock again for its own
                // layer update.
                SetWorkspace(document, newWorkspaceId, cancellationToken);
            }

            return newWorkspaceId;
        }

        public void LoadUserWorkspaces()
        {
            _workspacesManager.LoadUserWorkspaces();
        }

        public void DeleteWorkspace(string workspaceId)
        {
            _workspacesManager.DeleteWorkspace(workspaceId);
        }

        public void SetWorkspace(IImageDocument document, string workspaceId, CancellationToken cancellationToken)
        {
            var layer = document.CurrentLayer;
            if (layer == null)
            {
                return;
            }

            // An unknown workspace ID leaves the layer, history and navigation unchanged.
            var workspace = _workspacesList.GetWorkspace(workspaceId);
            if (workspace == null)
            {
                return;
            }

            // Same workspace already on the layer and unmodified: nothing is applied, recorded or
            // navigated.
            if (layer.WorkspaceIdentifier == workspace.Identifier && !layer.IsWorkspaceChanged)
            {
                return;
            }

            lock (_syncObject)
            {
                // Re-reads the current layer's ID inside the lock for the update.
                _layersManager.SetWorkspace(document, _dispatcher, document.CurrentLayer.ID, workspaceId, cancellationToken);
            }

#pragma warning disable 4014
            // The history step is queued on a background task that nothing waits on, so it can be
            // added after this method returns. Navigation does not wait for it.
            Task.Factory.StartNew(() =>
            {
                var historyStepDescription = string.Format(
                    TranslatorExtension.Translate("Workspace {0}: Selected"),
                    workspace.Name);
                _historyService.AddStep(historyStepDescription, cancellationToken);
            });
#pragma warning restore 4014

            var currentNavigation = NavigationManager.Instance.GetCurrentModule();
            // Only when one of these seven workspace screens is showing does the UI return to
            // Filters; any other module stays as it is.
            if (currentNavigation == NavigationToViewEnum.ApplyWorkspace ||
                currentNavigation == NavigationToViewEnum.WorkspaceBasic ||
                currentNavigation == NavigationToViewEnum.WorkspaceAdvance ||
                currentNavigation == NavigationToViewEnum.SaveWorkspace ||
                currentNavigation == NavigationToViewEnum.WorkspacesList ||
                currentNavigation == NavigationToViewEnum.EditWorkspace ||
                currentNavigation == NavigationToViewEnum.RenameWorkspace)
            {
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Filters);
            }
        }

        public void SetDefaultWorkspace(IImageDocument document)
        {
            lock (_syncObject)
            {
                var layer = document.CurrentLayer;
                if (layer == null)
                {
                    return;
                }

                // The default is changed only if the layer's workspace identifier still resolves
                // to a workspace in the list.
                var isWorkspaceExists = _workspacesList.GetWorkspace(layer.WorkspaceIdentifier) != null;
                if (!isWorkspaceExists)
                {
                    return;
                }

                _workspacesManager.SetDefaultWorkspace(layer.WorkspaceIdentifier);
            }
        }
    }
}
