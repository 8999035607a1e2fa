/*
 * Controls downloading cloud images into a cloud import folder, with pause, continue, stop and
 * skip, and keeps imported and not-imported counts and a concurrent list of imported images.
 * Events mark the start of a download, pause changes, progress as two integers and the finish, as
 * well as the start and end of the import progress display.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Infrastructure.Common.Collections;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using DBCoreWinWrapper;

namespace Luminar.DAM.Core.Interfaces.Managers
{
    public interface ICloudDownloadManager
    {
        bool IsImporting { get; }
        int ImportedCount { get; }
        int NotImportedCount { get; }
        ConcurrentList<IDAMImageModel> ImportedImages { get; }

        event Action DownloadStarting;
        event Action DownloadStarted;
        event Action<bool> DownloadPauseChanged;
        event Action<int, int> DownloadProgressChanged;
        event Action DownloadFinished;

        event Action ImportProgressStarted;
        event Action ImportProgressFinished;

        FolderNodeModel GetCloudImportFolder();

        void PauseDownload();

        void ContinueDownload();

        void StopDownload();

        void ShowImportProgress(int count);

        void SkipImage();

        /// <summary>
        /// Returns a bool from a stop attempt shown as a dialog built from the title, message and
        /// actionTest strings.
        /// </summary>
        bool TryStopCloudImportWithDialog(
            string title,
            string message,
            string actionTest);

        Task DownloadOriginalCloudImageAsync(IDAMImageModel cloudImage, string fileName);
        Task<IDBImageStateWrapper> DownloadOriginalCloudImageState(IDBImageStateWrapper stateWrapper, bool isReplaceAction = false);

        Task ApplyCloudStateToImagesAsync(IEnumerable<IDAMImageModel> imageModelsToUpdate, IDAMImageModel cloudImage, bool withReport = false);
    }
}
