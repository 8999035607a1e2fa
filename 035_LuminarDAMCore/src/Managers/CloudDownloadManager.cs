using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Helpers;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Logics.Loggers;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.EventArgs;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// Downloads cloud images' originals into the cloud import folder and adds them to the local
    /// catalogue, one run of images at a time, with pause, continue, stop and skip. The originals
    /// and the states' resources are fetched from the addresses the cloud service gives.
    /// </summary>
    public class CloudDownloadManager : ICloudDownloadManager
    {
        private const string CloudImportFolderName = "Cloud Import";

        private static readonly HttpClient HttpClient = new HttpClient();

        private readonly MainContainer _mainContainer;
        private readonly ICloudApi _cloudApi;
        private readonly IDialogCreator _dialogCreator;
        private readonly AsyncPauseGateHelper _pauseGate = new AsyncPauseGateHelper();
        private CancellationTokenSource _stopSource = new CancellationTokenSource();
        private int _total;
        private int _skippedCount;

        public CloudDownloadManager(MainContainer mainContainer, ICloudApi cloudApi, IDialogCreator dialogCreator)
        {
            _mainContainer = mainContainer;
            _cloudApi = cloudApi;
            _dialogCreator = dialogCreator;
        }

        public bool IsImporting { get; private set; }
        public int ImportedCount { get; private set; }
        public int NotImportedCount { get; private set; }
        public ConcurrentList<IDAMImageModel> ImportedImages { get; private set; } = new ConcurrentList<IDAMImageModel>();

        public event Action DownloadStarting;
        public event Action DownloadStarted;
        public event Action<bool> DownloadPauseChanged;
        public event Action<int, int> DownloadProgressChanged;
        public event Action DownloadFinished;
        public event Action ImportProgressStarted;
        public event Action ImportProgressFinished;

        private string CloudImportFolderPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), CloudImportFolderName);

        public FolderNodeModel GetCloudImportFolder()
        {
            return (_mainContainer.Current?.NodeManager as NodeManager)?.FindFolder(CloudImportFolderPath);
        }

        public void PauseDownload()
        {
            _pauseGate.Pause();
            DownloadPauseChanged?.Invoke(true);
        }

        public void ContinueDownload()
        {
            _pauseGate.Resume();
            DownloadPauseChanged?.Invoke(false);
        }

        public void StopDownload()
        {
            _stopSource.Cancel();
            _pauseGate.ForceResume();
            Finish();
        }

        /// <summary>
        /// Starts a run of count images.
        /// </summary>
        public void ShowImportProgress(int count)
        {
            _stopSource = new CancellationTokenSource();
            _total = count;
            _skippedCount = 0;
            ImportedCount = 0;
            NotImportedCount = 0;
            ImportedImages = new ConcurrentList<IDAMImageModel>();
            DownloadStarting?.Invoke();
            IsImporting = true;
            DownloadStarted?.Invoke();
            ImportProgressStarted?.Invoke();
            DownloadProgressChanged?.Invoke(0, _total);
        }

        public void SkipImage()
        {
            _skippedCount++;
            ReportProgress();
        }

        public bool TryStopCloudImportWithDialog(string title, string message, string actionTest)
        {
            if (!IsImporting)
                return true;

            if (!_dialogCreator.ShowStopCloudImportDialog(title, message, actionTest))
                return false;

            StopDownload();
            return true;
        }

        public async Task DownloadOriginalCloudImageAsync(IDAMImageModel cloudImage, string fileName)
        {
            var token = _stopSource.Token;
            try
            {
                await _pauseGate.WaitAsync(token);
                var filePath = Path.Combine(CloudImportFolderPath, fileName);
                await DownloadAsync(cloudImage.CloudId, filePath, token);

                var nodeManager = (NodeManager)_mainContainer.Current.NodeManager;
                var folder = GetCloudImportFolder();
                if (folder == null)
                    folder = await nodeManager.ImportFolderAsync(CloudImportFolderPath, nodeManager.RootFolder, false, token);
                else
                    await _mainContainer.Current.ImportManager.AddImagesToFolderAsync(folder, new FileInfo(filePath));

                var image = folder?.Images?.FirstOrDefault(x => x.GetImagePath() == filePath);
                if (image != null && !cloudImage.IsOriginalState)
                    await ApplyCloudStateToImagesAsync(image.ToSingleItemList(), cloudImage);
                if (image != null)
                    ImportedImages.Add(image);
                ReportProgress(image != null);
            }
            catch (Exception ex) when (!token.IsCancellationRequested)
            {
                Log.Error($"Cloud image {cloudImage?.CloudId} was not downloaded: {ex.Message}");
                ReportProgress(false);
            }
        }

        /// <summary>
        /// Downloads the state's resources and adds the state to the local catalogue.
        /// </summary>
        public async Task<IDBImageStateWrapper> DownloadOriginalCloudImageState(IDBImageStateWrapper stateWrapper, bool isReplaceAction = false)
        {
            var resources = await _mainContainer.Cloud.DBManager.GetResourcesByHistoryStateIDAsync(stateWrapper.Id);
            var resourcesFolder = _mainContainer.Current.CatalogPathsProvider.GetCacheResourcesFolderPath();
            var paths = new List<OSPath>();
            foreach (var resource in resources ?? new List<DBResourceWrapper>())
            {
                var path = Path.Combine(resourcesFolder, Path.GetFileName(resource.Path));
                await DownloadAsync(resource.CloudId, path, _stopSource.Token);
                paths.Add(new OSPath(path));
            }

            return await _mainContainer.Current.DBManager.CreateImageStateAsync(stateWrapper.Name, stateWrapper.Data, stateWrapper.Hash,
                isReplaceAction ? stateWrapper.Guid : Guid.NewGuid().ToString(), stateWrapper.IsOriginal, stateWrapper.StateVersion,
                stateWrapper.CropInfo, stateWrapper.ImageOrientation, paths);
        }

        public async Task ApplyCloudStateToImagesAsync(IEnumerable<IDAMImageModel> imageModelsToUpdate, IDAMImageModel cloudImage, bool withReport = false)
        {
            var images = imageModelsToUpdate?.ToList() ?? new List<IDAMImageModel>();
            try
            {
                foreach (var image in images)
                {
                    var state = await DownloadOriginalCloudImageState(cloudImage.CurrentState, withReport);
                    image.SetCurrentState(new ImageStateArgs(state, false, true));
                }
                await _mainContainer.Current.DBManager.SetImagesStatesAsync(images);
                if (withReport)
                    ReportProgress(true);
            }
            catch (Exception ex)
            {
                Log.Error($"The cloud state of {cloudImage?.CloudId} was not applied: {ex.Message}");
                if (withReport)
                    ReportProgress(false);
            }
        }

        private async Task DownloadAsync(string cloudId, string filePath, CancellationToken token)
        {
            var url = await _cloudApi.GetResourceUrlAsync(cloudId, token);
            var bytes = await HttpClient.GetByteArrayAsync(url, token);
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            await File.WriteAllBytesAsync(filePath, bytes, token);
        }

        private void ReportProgress(bool? isImported = null)
        {
            if (isImported == true)
                ImportedCount++;
            else if (isImported == false)
                NotImportedCount++;

            var done = ImportedCount + NotImportedCount + _skippedCount;
            DownloadProgressChanged?.Invoke(done, _total);
            if (IsImporting && done >= _total)
                Finish();
        }

        private void Finish()
        {
            if (!IsImporting)
                return;

            IsImporting = false;
            DownloadFinished?.Invoke();
            ImportProgressFinished?.Invoke();
        }
    }
}
