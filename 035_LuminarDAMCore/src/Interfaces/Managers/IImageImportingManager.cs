using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Luminar.DAM.Core.Models;
using Common.Core.Enums;

namespace Luminar.DAM.Core.Interfaces.Managers
{
    /// <summary>
    /// Defines a contract for managing the import and metadata update process of DAM images.
    /// </summary>
    public interface IImageImportingManager
    {
        /// <summary>
        /// A delegate or event handler that will be invoked exactly once when metadata updating process was finished.
        /// </summary>
        System.Action FinishMetadataUpdating
        {
            // Stays null until a caller assigns it. The setter replaces any earlier handler, so
            // one caller's handler can be lost when another caller assigns its own.
            get;
            // Assign before starting an update if the caller needs to know when the metadata pass
            // has ended.
            set;
        }

        /// <summary>
        /// Gets a loading state of the image import service.
        /// </summary>
        bool IsFoldersImporting
        {
            // Read-only on the contract. Only the implementation moves this flag, so callers may
            // poll it but never set it.
            get;
        }

        /// <summary>
        /// Adds new images or updates existing ones in the specified catalog node.
        /// </summary>
        /// <param name="imageModels">A collection of images to add or update.</param>
        /// <param name="catalogNodeModel">The target catalog node where images should be added or updated.</param>
        void UpdateNewImages(IEnumerable<IDAMImageModel> imageModels, ICatalogNodeModel catalogNodeModel);

        /// <summary>
        /// Immediately updates metadata for the specified images asynchronously.
        /// </summary>
        /// <param name="imageModels">The collection of images to update.</param>
        /// <param name="catalogNodeModel">The associated catalog node model .</param>
        Task UpdateMetadataWithHighPriorityAsync(IEnumerable<IDAMImageModel> imageModels, ICatalogNodeModel catalogNodeModel, CancellationToken token);

        /// <summary>
        /// Updates metadata for the specified images asynchronously.
        /// </summary>
        /// <param name="imageModels">The collection of images to update.</param>
        /// <param name="catalogNodeModel">The associated catalog node model .</param>
        Task UpdateMetadataAsync(IEnumerable<IDAMImageModel> imageModels, ICatalogNodeModel catalogNodeModel = null);

        /// <summary>
        /// Updates metadata for the specified images if it is needed.
        /// </summary>
        /// <param name="imageModels">The collection of images.</param>
        void UpdateImagesMetadataIfNeeded(IEnumerable<IDAMImageModel> imageModels);

        /// <summary>
        /// Updates metadata for the specified image if it is needed.
        /// </summary>
        /// <param name="imageModel">The image model.</param>
        void UpdateImageMetadataIfNeeded(IDAMImageModel imageModel);

        /// <summary>
        /// Reads the short metadata of the image (its size and main shooting data) if it is
        /// missing.
        /// </summary>
        void UpdateShortImageMetadataIfNeeded(IDAMImageModel imageModel);
        
        /// <summary>
        /// Checks whether the image file is supported and removes it from the images collection if it is not.
        /// </summary>
        /// <param name="imageModel">The image model to check.</param>
        ImportErrorType RemoveImageIfNotSupported(IDAMImageModel imageModel);

        /// <summary>
        /// Stops the metadata update process. May be called from any thread.
        /// </summary>
        void StopUpdate();

        /// <summary>
        /// Starts the metadata update processing.
        /// </summary>
        void StartUpdate();
    }
}
