using System;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Managers;
using Common.Core.Models.History;
using Common.Core.Services;
using MiplWrapper;
using System.Collections.Generic;
using System.Threading;

namespace Common.Core.Models.Document
{
    /// <summary>
    /// Lightweight document that holds the image, processing and cache references. Most managers
    /// and services are set from outside and may remain null.
    /// </summary>
    public class PreviewImageDocument : IImageDocument, IDisposable
    {
        private CancellationToken _externalCancellationToken;

        public PreviewImageDocument(IMiplImage image, IProcessingManager processingManager, ICacheManager cacheManager, IImageStorage imageStorage,
            CancellationToken cancellationToken)
        {
            Original = image ?? throw new ArgumentNullException("image");
            ProcessingManager = processingManager ?? throw new ArgumentNullException("processingManager");
            CacheManager = cacheManager ?? throw new ArgumentNullException("cacheManager");
            ImageStorage = imageStorage ?? throw new ArgumentNullException("imageStorage");
            // The document clears itself when all processing stops. The handler is never detached,
            // so the processing manager keeps this document alive.
            ProcessingManager.AllProcessingsStopped += CleanDocument;
            _externalCancellationToken = cancellationToken;
            NumberGeneratorService = new NumberGeneratorService();
            // Layers starts empty but non-null, because CleanDocument calls Clear on it.
            Layers = new List<ILayer>();
        }

        /// <summary>
        /// ImagePath has a private setter that is never called in this class, so it stays null.
        /// </summary>
        public string ImagePath { get; private set; }

        public string Name { get; set; }

        /// <summary>
        /// Index of the last saved step of history
        /// </summary>
		public int LastSavedHistoryStep { get; set; }

        /// <summary>
        /// History manager data
        /// </summary>
        public HistoryManager HistoryManager { get; set; }

        /// <summary>
        /// Brush manager data
        /// </summary>
        public BrushManager BrushManager { get; set; }

        /// <summary>
		/// Clone manager data
		/// </summary>
		public CloneAndStampManager CloneAndStampManager { get; set; }

        /// <summary>
        /// Erase manager data
        /// </summary>
        public EraseManager EraseManager { get; set; }

        /// <summary>
        /// Presets manager data
        /// </summary>
        public PresetsManager PresetsManager { get; set; }

        /// <summary>
        /// Workspaces manager data
        /// </summary>
        public IWorkspacesManager WorkspacesManager { get; set; }

        /// <summary>
        /// Presets storage data
        /// </summary>
        public PresetsStorage PresetsStorage { get; set; }

        /// <summary>
        /// Image Number Generator data
        /// </summary>
        public INumberGeneratorService NumberGeneratorService { get; }

        /// <summary>
        /// Document Info data
        /// </summary>
        public IDocumentInfo DocumentInfo { get; set; }

        /// <summary>
        /// Image Storage object
        /// </summary>
        public IImageStorage ImageStorage { get; private set; }

        /// <summary>
        /// Serialize Specific object
        /// </summary>
        public ISerializeSpecific SerializeSpecific { get; set; }

        /// <summary>
        /// Image Filters service data
        /// </summary>
        public FiltersService FiltersService { get; set; }

        /// <summary>
        /// Presets Service data
        /// </summary>
        public PresetsService PresetsService { get; set; }

        /// <summary>
        /// Image Layers data
        /// </summary>
        public ILayersService LayersService { get; set; }

        /// <summary>
        /// Image Masks data
        /// </summary>
        public IMasksService MasksService { get; set; }

        /// <summary>
        /// Brush Service data
        /// </summary>
        public BrushService BrushService { get; set; }

        /// <summary>
        /// Image Flip and Rotate data
        /// </summary>
        public IFlipRotateImageService FlipRotateImageService { get; set; }

        /// <summary>
        /// Clone and Stamp Service data
        /// </summary>
        public CloneAndStampService CloneAndStampService { get; set; }

        /// <summary>
        /// Erase Service data
        /// </summary>
        public EraseService EraseService { get; set; }

        /// <summary>
        /// Crop Service data
        /// </summary>
        public CropService CropService { get; set; }

        /// <summary>
        /// Picker Service data
        /// </summary>
        public PickerService PickerService { get; set; }

        /// <summary>
        /// Layers Manager data
        /// </summary>
        public ILayersManager LayersManager { get; set; }

        /// <summary>
        /// Crop Manager data
        /// </summary>
        public CropManager CropManager { get; set; }

        /// <summary>
        /// Export Manager data
        /// </summary>
        public IExportManager ExportManager { get; set; }

        /// <summary>
        /// Mask Manager data
        /// </summary>
        public MaskManager MaskManager { get; set; }

        /// <summary>
        /// Picker Manager data
        /// </summary>
        public PickerManager PickerManager { get; set; }

        /// <summary>
        /// History Service data
        /// </summary>
        public HistoryService HistoryService { get; set; }        

        public ICacheManager CacheManager { get; private set; }         

        /// <summary>
        /// Flip and Rotate manager data
        /// </summary>
        public FlipRotateImageManager FlipRotateImageManager { get; set; }        

        /// <summary>
        /// Workspaces Service data
        /// </summary>
        public WorkspacesService WorkspacesService { get; set; }

        /// <summary>
        /// This is the token supplied at construction and is never replaced.
        /// </summary>
        public CancellationToken CancellationToken
        {
            get { return _externalCancellationToken; }
        }

        public IProcessingManager ProcessingManager { get; private set; }

        public IMiplImage Original { get; private set; }        
        
        public ILayer CurrentLayer { get; set; }
        
        public List<ILayer> Layers { get; set; }
        
        public ILayout CurrentLayout { get; set; }
        
        public IFilterDTO CurrentFilter { get; set; }

        /// <summary>
        /// After this call, ProcessingManager, ImageStorage, CacheManager and Original are null,
        /// even though the constructor rejects null for each of them. Callers must check them for
        /// null before use.
        /// </summary>
        public void CleanDocument()
        {
            // The null check is needed because a second call, or a later AllProcessingsStopped
            // event, reaches this point after the field has been cleared.
            ProcessingManager?.Dispose();
            ProcessingManager = null;

            ImageStorage = null;
            
            CacheManager = null;
            
            Original = null;

            Layers.Clear();
        }

        public void Dispose()
        {
            CleanDocument();
        }

        /// <summary>
        /// This document never reports unsaved changes, so a save checkpoint has nothing to record.
        /// </summary>
        public bool GetUnsavedChangesPresent()
        {
            return false;
        }

        public void SetSaveCheckPoint()
        {
        }
    }
}
