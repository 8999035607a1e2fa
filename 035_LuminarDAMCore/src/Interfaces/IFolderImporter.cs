/*
 * Adds folders to the catalog through dialogs, reference paths, silent calls or a batch of
 * parameters, and starts or stops a running import with StartImport and StopImport.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Infrastructure.Enums.Import;

namespace Luminar.DAM.Core.Interfaces
{
    public interface IFolderImporter
    {
        void LocateFolderWithDialog(FolderNodeModel folderModel);

        void AddNewFolderWithDialog(FolderNodeModel parent);

        void AddNewRefFolder(string path, FolderNodeModel parents);

        Task AddSilentNewFolderAsync(string path, FolderNodeModel parent);

        void StopImport();

        void StartImport();

        Task AddNewFolderAsync(
            string sourcePath,
            FolderNodeModel folderModel,
            ImportImageActionType importType,
            OrganizeFoldersType organizeType,
            bool includeSubfolders);

        /// <summary>
        /// The batch overload reports progress through the given reporter and returns a folder node
        /// model.
        /// </summary>
        Task<FolderNodeModel> AddNewFolderAsync(
            IEnumerable<AddFolderParameters> parameters, 
            Common.Infrastructure.DataModels.Abstract.ProgressReporter progressReporter);
    }
}
