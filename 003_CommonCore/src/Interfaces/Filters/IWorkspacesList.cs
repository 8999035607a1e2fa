/*
 * Declares a store of workspaces. It loads them from streams, saves a filters group under a name
 * and deletes one by identifier. It also keeps a default identifier and builds a filters group
 * from a workspace for a layer type and raw flag.
 */
using System.Collections.Generic;
using System.IO;
using Common.Core.DataModels;
using Common.Infrastructure.Enums;

namespace Common.Core.Interfaces.Filters
{
	public interface IWorkspacesList
	{
		List<WorkspaceInfo> Workspaces { get; }
		string DefaultWorkspaceID { get; }
		string WorkspaceFileExt { get; }
		string WorkspaceImageFileSuffix { get; }
		string StandardWorkspacesImagesDirectory { get; }
		string WorkspaceImageFileExt { get; }

		bool Delete(string workspaceId);
		WorkspaceInfo FindWorkspace(IList<IFilterDTO> filters);
		string GetDefaultWorkspaceId();
		WorkspaceInfo GetWorkspace(string workspaceId);
		/// <summary>
		/// Takes the workspace by identifier; the next overload takes the WorkspaceInfo itself.
		/// </summary>
		IFiltersGroupDTO GetWorkspaceFiltersGroup(string workspaceId, LayerTypeEnum layerTypeEnum, bool isRaw);
		IFiltersGroupDTO GetWorkspaceFiltersGroup(WorkspaceInfo workspace, LayerTypeEnum layerTypeEnum, bool isRaw);
		void Load(Stream stream, bool isStandard = false);
		void LoadUserWorkspaces();
		void LoadWorkspaces();
		string Save(string workspaceName, IFiltersGroupDTO filtersGroup);
		void SetDefaultWorkspaceId(string workspaceId);
	}
}
