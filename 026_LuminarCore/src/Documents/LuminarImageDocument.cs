/*
 * Represents one open image document: it holds the document's services and managers, its layers
 * and the original image, and manages loading and teardown. Loading checks cancellation between
 * steps while it sets Original, feeds image info to storage, sets up rendering, and loads the
 * image as layers. It then hooks history save events and creates the default history step.
 * Teardown has two phases. PrepareDocumentClean waits for any history save in progress, then
 * unhooks events and stops processing. When the processing manager raises AllProcessingsStopped,
 * CleanDocument disposes the manager and layers and clears references. CacheManager, LayersManager
 * and HistoryService are used without null checks during load, so they must be assigned
 * beforehand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.History;
using Common.Core.Managers;
using Common.Core.Models.History;
using Common.Core.Processing;
using Common.Core.Services;
using Common.Core.Storages;
using Common.Core.Storages.History;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Wrappers;
using Common.Plugin;
using Luminar.Core.Digests;
using MiplWrapper;

namespace Luminar.Core.Documents
{
    public class LuminarImageDocument : ILuminarImageDocument
    {
        /// <summary>
        /// Only the three-argument constructor creates this source; with the external-token
        /// constructor it stays null.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly CancellationToken _externalCancellationToken;

        /// <summary>
        /// Set once by CleanDocument; it makes later cleanup calls no-ops.
        /// </summary>
        private volatile bool _disposed;
        /// <summary>
        /// True between SaveHistoryStepStarted and SaveHistoryStepFinished; PrepareDocumentClean
        /// reads it to decide whether to delay cleanup.
        /// </summary>
        private volatile bool _savingHistoryStep;
        /// <summary>
        /// Serializes PrepareDocumentClean and StartCleanDocument so that the saving check and the
        /// deferral subscription cannot interleave.
        /// </summary>
        private readonly object _syncRoot = new object();

        public string Guid { get; set; }
        public int LastSavedHistoryStep { get; set; }
        public HistoryManager HistoryManager { get; set; }
        public CloneAndStampManager CloneAndStampManager { get; set; }
        public EraseManager EraseManager { get; set; }
        public IWorkspacesManager WorkspacesManager { get; set; }
        public INumberGeneratorService NumberGeneratorService { get; }
        public Action<ILuminarImageDocument> DocumentCleaned;
        public string ImagePath { get; set; }
        public IDocumentInfo DocumentInfo { get; set; }
        public ISerializeSpecific SerializeSpecific { get; set; }
        public IProcessingManager ProcessingManager { get; private set; }
        public IImageStorage ImageStorage { get; private set; }
        public FiltersService FiltersService { get; set; }
        public WorkspacesService WorkspacesService { get; set; }
        public ILayersService LayersService { get; set; }
        public IMasksService MasksService { get; set; }
        public CloneAndStampService CloneAndStampService { get; set; }
        public EraseService EraseService { get; set; }
        public CropService CropService { get; set; }
        public PickerService PickerService { get; set; }
        public IFlipRotateImageService FlipRotateImageService { get; set; }
        public FlipRotateImageManager FlipRotateImageManager { get; set; }
        public ILayersManager LayersManager { get; set; }
        public CropManager CropManager { get; set; }
        public ICacheManager CacheManager { get; set; }
        public MoveManager MoveManager { get; set; }
        public IExportManager ExportManager { get; set; }
        public MaskManager MaskManager { get; set; }
        public PickerManager PickerManager { get; set; }
        public HistoryService HistoryService { get; set; }
        public BrushService BrushService { get; set; }
        public List<ILayer> Layers { get; set; } = new List<ILayer>();
        public ProcessingDocumentData ProcessingDocumentData { get; }
        public string Name { get; set; }
        public bool IsDocumentCleaned { get; private set; }
        public ILayer CurrentLayer { get; set; }
        public ILayout CurrentLayout { get; set; }
        public IFilterDTO CurrentFilter { get; set; }
        public IMiplImage Original { get; private set; }

        public LuminarImageDocument(string guid, IProcessingManager processingManager,
            IImageStorage imageStorage)
        {
            Guid = guid;
            ProcessingManager = processingManager.OrThrowIfNull(nameof(processingManager));
            ImageStorage = imageStorage.OrThrowIfNull(nameof(imageStorage));
            _cancellationTokenSource = new CancellationTokenSource();
            NumberGeneratorService = new NumberGeneratorService();
            ProcessingDocumentData = new ProcessingDocumentData();

            Init();
        }

        /// <summary>
        /// Ties cancellation to a caller-owned token instead of an internal source, so
        /// CleanDocument has nothing to cancel for this document.
        /// </summary>
        public LuminarImageDocument(string guid, IProcessingManager processingManager, IImageStorage imageStorage,
            CancellationToken cancellationToken)
        {
            Guid = guid;
            ProcessingManager = processingManager.OrThrowIfNull(nameof(processingManager));
            ImageStorage = imageStorage.OrThrowIfNull(nameof(imageStorage));
            NumberGeneratorService = new NumberGeneratorService();
            ProcessingDocumentData = new ProcessingDocumentData();
            _externalCancellationToken = cancellationToken;
            Init();
        }

        public Task LoadImageAsync(IRenderManager renderManager, CancellationToken cancellationToken,
            IMiplImage image, ImageInfo imageInfo, FileInfo documentInfo)
        {
            return LoadImageAsync(renderManager, cancellationToken, image, imageInfo, documentInfo, true);
        }

        /// <summary>
        /// Used when reopening a saved document; the file path is taken as-is and is not re-added
        /// to the cache.
        /// </summary>
        public Task LoadImageFromDocumentAsync(IRenderManager renderManager, CancellationToken cancellationToken,
            IMiplImage image, ImageInfo imageInfo, FileInfo documentInfo)
        {
            return LoadImageAsync(renderManager, cancellationToken, image, imageInfo, documentInfo, false);
        }

        private async Task LoadImageAsync(IRenderManager renderManager, CancellationToken cancellationToken,
            IMiplImage image, ImageInfo imageInfo, FileInfo documentInfo, bool isNewDocument)
        {
            cancellationToken.ThrowIfCancellationRequested();
            image.VerifyNotNull(nameof(image));
            imageInfo.VerifyNotNull(nameof(imageInfo));
            documentInfo.VerifyNotNull(nameof(documentInfo));
            // Original is assigned before any later step can throw, so a cancelled load can leave
            // Original set on a half-loaded document.
            Original = image;
            renderManager.ClearRender();

            cancellationToken.ThrowIfCancellationRequested();
            ImageStorage.SetImageInfo(imageInfo);
            ImageStorage.ImageState.SetImageLoadState((ImageLoadState)image.GetLoadState());

            cancellationToken.ThrowIfCancellationRequested();
            renderManager.SetupRender(ImageStorage, ProcessingManager, FlipRotateImageService, cancellationToken);

            cancellationToken.ThrowIfCancellationRequested();
            var filePath = imageInfo.FileInfo?.FullName;
            if (isNewDocument)
            {
                cancellationToken.ThrowIfCancellationRequested();
                filePath = CacheManager.AddInitialImageFileToCache(filePath);
            }

            cancellationToken.ThrowIfCancellationRequested();
            // In plugin mode the layer is named after the host's original image instead of the
            // document file.
            var name = PluginManager.Instance.IsPluginMode
                ? PluginManager.Instance.OriginalImageName
                : documentInfo.Name;
            await LayersManager.LoadImageWaitRenderAsync(this, filePath, name, null, isNewDocument, cancellationToken);

            cancellationToken.ThrowIfCancellationRequested();
            // The history handlers are hooked only after layers have loaded, so saves before this
            // point do not set the saving flag.
            HistoryService.SaveHistoryStepStarted += OnSaveHistoryStepStarted;
            HistoryService.SaveHistoryStepFinished += OnSaveHistoryStepFinished;
            cancellationToken.ThrowIfCancellationRequested();
            // Creates the initial history step that unsaved-change checks compare against.
            HistoryService.CreateDefaultStep();
            ImagePath = imageInfo.FileInfo?.FullName;
            Name = documentInfo.Name;
        }

        private void Init()
        {
            // CleanDocument is the second phase of teardown; it runs when the processing manager
            // reports that all processing has stopped.
            ProcessingManager.AllProcessingsStopped += CleanDocument;
            ProcessingManager.ImageLoadStateChanged += ImageProcessorUpdateCallback;
        }

        private void OnSaveHistoryStepFinished()
        {
            _savingHistoryStep = false;
        }

        private void OnSaveHistoryStepStarted()
        {
            _savingHistoryStep = true;
        }

        /// <summary>
        /// LastSavedHistoryStep starts at 0 until SetSaveCheckPoint runs, so the document counts as
        /// unchanged only while the history service treats step 0 as the checkpoint.
        /// </summary>
        public bool GetUnsavedChangesPresent()
        {
            return !HistoryService.IsCheckPoint(LastSavedHistoryStep);
        }

        public void SetSaveCheckPoint()
        {
            LastSavedHistoryStep = HistoryService.GetIndexOfCurrentHistoryStep();
        }

        public void PrepareDocumentClean()
        {
            lock (_syncRoot)
            {
                if (_savingHistoryStep)
                {
                    // While a history step is being saved, cleanup is postponed and
                    // StartCleanDocument runs from that save's finished event.
                    HistoryService.SaveHistoryStepFinished += StartCleanDocument;
                    return;
                }

                StartCleanDocument();
            }
        }

        private void StartCleanDocument()
        {
            lock (_syncRoot)
            {
                if (_disposed)
                {
                    return;
                }

                // This removal detaches the deferred handler so it runs once; it is harmless when
                // that handler was never added.
                HistoryService.SaveHistoryStepFinished -= StartCleanDocument;
                HistoryService.SaveHistoryStepStarted -= OnSaveHistoryStepStarted;
                HistoryService.SaveHistoryStepFinished -= OnSaveHistoryStepFinished;
                ProcessingManager.ImageLoadStateChanged -= ImageProcessorUpdateCallback;

                // Stopping processing leads, through AllProcessingsStopped, to CleanDocument.
                ProcessingManager?.StopProcessings();
            }
        }


        public void CleanDocument()
        {
            if (_disposed)
            {
                return;
            }

            // The flag is set before any disposal, so repeated or concurrent AllProcessingsStopped
            // events do not dispose twice. This method does not take _syncRoot.
            _disposed = true;
            ProcessingManager.AllProcessingsStopped -= CleanDocument;
            try
            {
                // Cancels work tied to CancellationToken; with the external-token constructor the
                // source is null and nothing is cancelled here.
                _cancellationTokenSource?.Cancel();
            }
            catch (OperationCanceledException)
            {
            }

            ProcessingManager?.Dispose();
            ProcessingManager = null;
            ImageStorage = null;
            CacheManager = null;
            Original = null;
            if (Layers != null)
            {
                foreach (var layer in Layers)
                {
                    layer?.Dispose();
                }

                Layers?.Clear();
                // Layers becomes null, so code that runs after cleanup must check
                // IsDocumentCleaned before touching Layers.
                Layers = null;
            }

            IsDocumentCleaned = true;
            // Subscribers are notified last, after every reference has been released.
            DocumentCleaned?.Invoke(this);
        }


        /// <summary>
        /// Falls back to the external token when no internal source exists; for the internal source
        /// it reflects CleanDocument's cancel.
        /// </summary>
        public CancellationToken CancellationToken => _cancellationTokenSource?.Token ?? _externalCancellationToken;

        /// <summary>
        /// Ignores load-state changes once the document is cancelled, and treats cancellation
        /// during the layer update as a silent stop.
        /// </summary>
        private void ImageProcessorUpdateCallback()
        {
            if (CancellationToken.IsCancellationRequested)
            {
                return;
            }
            
            try
            {
                LayersManager?.UpdateImageOnLoadStateChanged(this);
            }
            catch (OperationCanceledException)
            {
                return;
            }
        }
    }
}
