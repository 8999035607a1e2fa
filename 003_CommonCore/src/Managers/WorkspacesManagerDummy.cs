using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;

namespace Common.Core.Managers
{
    /// <summary>
    /// The workspaces manager of a program that keeps no workspaces of the user's: nothing is
    /// saved, deleted or made the default.
    /// </summary>
    public class WorkspacesManagerDummy : IWorkspacesManager
    {
        public string SaveWorkspace(string newWorkspaceName, IFiltersGroupDTO filtersGroup)
        {
            return null;
        }

        public void DeleteWorkspace(string workspaceId)
        {
        }

        public void SetDefaultWorkspace(string workspaceId)
        {
        }

        public void LoadUserWorkspaces()
        {
        }
    }
}
