/*
 * Implements the workspaces interface with no content: every lookup returns null or an empty
 * string, every load and set call does nothing, and deletion reports false, so callers given this
 * list must handle null workspaces and filter groups.
 */
using System.Collections.Generic;
using System.IO;
using Common.Core.DataModels;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Enums;

namespace Common.Core.Storages
{
    /// <summary>
    /// The workspaces list of a program that has no workspaces: it holds none, loads and saves none, and finds no
    /// workspace for any filters.
    /// </summary>
    public class EmptyWorkspacesList : IWorkspacesList
    {
        /// <summary>
        /// A fresh empty list per instance; nothing in the class adds to it or reads it.
        /// </summary>
        public List<WorkspaceInfo> Workspaces { get; } = new List<WorkspaceInfo>();

        public string DefaultWorkspaceID => string.Empty;

        public string WorkspaceFileExt => string.Empty;

        public string WorkspaceImageFileSuffix => string.Empty;

        public string StandardWorkspacesImagesDirectory => string.Empty;

        public string WorkspaceImageFileExt => string.Empty;

        public bool Delete(string workspaceId) => false;

        /// <summary>
        /// Finds nothing for any filter list, including an empty or null one, since the argument is
        /// never read.
        /// </summary>
        public WorkspaceInfo FindWorkspace(IList<IFilterDTO> filters) => null;

        public string GetDefaultWorkspaceId() => DefaultWorkspaceID;

        public WorkspaceInfo GetWorkspace(string workspaceId) => null;

        public IFiltersGroupDTO GetWorkspaceFiltersGroup(string workspaceId, LayerTypeEnum layerTypeEnum, bool isRaw) => null;

        public IFiltersGroupDTO GetWorkspaceFiltersGroup(WorkspaceInfo workspace, LayerTypeEnum layerTypeEnum, bool isRaw) => null;

        public void Load(Stream stream, bool isStandard = false)
        {
        }

        public void LoadUserWorkspaces()
        {
        }

        public void LoadWorkspaces()
        {
        }

        /// <summary>
        /// Returns null rather than a new workspace id, so a caller that stores the result gets no
        /// id back.
        /// </summary>
        public string Save(string workspaceName, IFiltersGroupDTO filtersGroup) => null;

        public void SetDefaultWorkspaceId(string workspaceId)
        {
        }
    }
}
