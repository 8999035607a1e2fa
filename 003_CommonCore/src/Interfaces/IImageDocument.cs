/*
 * Gathers in one contract what an open document exposes: its image storage and original image, its
 * layers and current selections, a saved-history marker, and a long set of manager and service
 * properties. Most of those properties are settable, so they can be swapped after construction.
 * The others are read-only and are supplied by the document itself. Only three methods are added,
 * for cleaning the document and for tracking unsaved changes against a checkpoint.
 */
using System.Collections.Generic;
using System.Threading;
using Common.Core.Interfaces.Filters;
using Common.Core.Managers;
using Common.Core.Models.History;
using Common.Core.Services;
using MiplWrapper;

namespace Common.Core.Interfaces
{
    /// <summary>
    /// An open document: its image, layers, history and the managers and services that edit it.
    /// </summary>
    public interface IImageDocument
    {
        string ImagePath { get; }

        string Name { get; set; }

        /// <summary>
        /// Pairs by name with SetSaveCheckPoint and GetUnsavedChangesPresent, but the contract does
        /// not tie them together, so how they relate is up to the implementation.
        /// </summary>
        int LastSavedHistoryStep { get; set; }

        HistoryManager HistoryManager { get; set; }

        CloneAndStampManager CloneAndStampManager { get; set; }

        EraseManager EraseManager { get; set; }

        IWorkspacesManager WorkspacesManager { get; set; }

        /// <summary>
        /// Read-only, like ImageStorage, CacheManager, CancellationToken, ProcessingManager and
        /// Original, so callers can't replace these the way they can the settable managers and
        /// services.
        /// </summary>
        INumberGeneratorService NumberGeneratorService { get; }

        IDocumentInfo DocumentInfo { get; set; }

        IImageStorage ImageStorage { get; }

        ISerializeSpecific SerializeSpecific { get; set; }

        FiltersService FiltersService { get; set; }

        ILayersService LayersService { get; set; }

        IMasksService MasksService { get; set; }

        BrushService BrushService { get; set; }

        IFlipRotateImageService FlipRotateImageService { get; set; }

        CloneAndStampService CloneAndStampService { get; set; }

        EraseService EraseService { get; set; }

        CropService CropService { get; set; }

        PickerService PickerService { get; set; }

        ILayersManager LayersManager { get; set; }

        CropManager CropManager { get; set; }

        IExportManager ExportManager { get; set; }

        MaskManager MaskManager { get; set; }

        PickerManager PickerManager { get; set; }

        HistoryService HistoryService { get; set; }

        ICacheManager CacheManager { get; }

        FlipRotateImageManager FlipRotateImageManager { get; set; }

        WorkspacesService WorkspacesService { get; set; }

        CancellationToken CancellationToken { get; }

        IProcessingManager ProcessingManager { get; }

        IMiplImage Original { get; }

        ILayer CurrentLayer { get; set; }

        /// <summary>
        /// A settable List, so callers can both replace it and change it in place. CurrentLayer is
        /// a separate property, and this contract does not keep the two in step.
        /// </summary>
        List<ILayer> Layers { get; set; }

        ILayout CurrentLayout { get; set; }

        IFilterDTO CurrentFilter { get; set; }

        void CleanDocument();

        bool GetUnsavedChangesPresent();

        /// <summary>
        /// Takes no arguments, so the checkpoint is whatever state the implementation considers
        /// current at the call.
        /// </summary>
        void SetSaveCheckPoint();
    }
}
