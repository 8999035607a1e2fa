using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common.Core.DataModels.History;
using Common.Web.Cloud.DataModels;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Core.Interfaces.Managers
{
    /// <summary>
    /// The catalogue's images: their models over the catalogue's records, their import, removal
    /// and attributes.
    /// </summary>
    public interface IImagesManager
    {
        /// <summary>
        /// Whether folders are being imported now.
        /// </summary>
        bool IsFoldersImporting { get; }

        bool HasImages();

        int GetTotalImagesCount();

        void SetWindowsBackground(string imagePath, System.Threading.CancellationToken token);

        Task<int> GetTotalStatesCountAsync();

        Task<int> GetTotalResourcesCountAsync();

        int GetTotalRefFoldersCount();

        /// <summary>
        /// The models of the images the catalogue holds in the folder path.
        /// </summary>
        Task<List<IDAMImageModel>> GetExistingImageModelsAsync(DBPathWrapper path);

        /// <summary>
        /// The model of the image at imagePath in the folder, carrying the history of the document
        /// it was saved in; null when there is none.
        /// </summary>
        Task<IDAMImageModel> GetImageModelAsync(string imagePath, FolderNodeModel folder, List<HistoryStepInfo> historySteps, int activeHistoryStepIndex, FileInfo document);

        IDAMImageModel GetImageModel(CloudImage cloudImage);

        Task<List<IDAMImageModel>> GetOrCreateImageModelsAsync(List<CloudImage> cloudImages);

        /// <summary>
        /// What the catalogue keeps of a file that is imported into the folder.
        /// </summary>
        AddNewImageArgs CreateAddImageArgs(FileInfo fileInfo, FolderNodeModel folder, FolderPathModel folderPath, ImageMetadata metadata);

        /// <summary>
        /// Tells the program's parts that the images came into the catalogue.
        /// </summary>
        void RaiseNewImagesAdded(IEnumerable<IDAMImageModel> images);

        /// <summary>
        /// Takes the images out of the catalogue at once, without the trash.
        /// </summary>
        Task RemoveImagesFromCatalogImmediately(List<IDAMImageModel> images, bool raiseRemoved = true);

        Task EmptyTrashAsync();

        /// <summary>
        /// A new image of the catalogue for each image given, over the same file.
        /// </summary>
        Task<List<IDAMImageModel>> CreateVirtualCopiesAsync(List<IDAMImageModel> images);

        Task SetImagesRatingAttribute(List<IDAMImageModel> images, int rating, bool addToHistory);

        event Action VirtualCopyCreationStarted;

        event Action<IReadOnlyCollection<IDAMImageModel>> VirtualCopyAdded;

        Task SetImagesTrashedAttribute(List<IDAMImageModel> images, bool isTrashed, bool addToHistory);

        void SetImagesLostAttribute(List<IDAMImageModel> images, bool isLost);
    }
}
