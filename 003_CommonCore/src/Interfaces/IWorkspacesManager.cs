using Common.Core.Interfaces.Filters;

namespace Common.Core.Interfaces
{
	/// <summary>
	/// Saves, deletes and sets the default filter workspace.
	/// </summary>
	public interface IWorkspacesManager
	{
		string SaveWorkspace(string newWorkspaceName, IFiltersGroupDTO filtersGroup);

		void DeleteWorkspace(string workspaceId);

		void SetDefaultWorkspace(string workspaceId);

		void LoadUserWorkspaces();
	}
}
