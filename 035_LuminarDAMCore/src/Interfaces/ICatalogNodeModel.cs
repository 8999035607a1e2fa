/*
 * Contract for a node in the catalog tree that holds a set of image models. It brings together
 * identity, tree position and visibility flags, image membership (add, bind, unbind, remove),
 * filter and sort settings, and the change notices that other code listens for. Binding, renaming
 * and loading images from the database return Tasks.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.DataModels;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Core.Interfaces
{
    public interface ICatalogNodeModel
    {
        bool CanBeHidden { get; }
        bool CanDragImages { get; }

        string ExtendedId { get; }
        long Id { get; }

        float Order { get; set; }

        bool IsParentRoot { get; }
        bool IsRemoved { get; set; }
        bool IsRootNode { get; }
        bool IsSelected { get; }
        bool IsVisible { get; }

        string Name { get; }

        NodeTypeEnum NodeType { get; }

        string Title { get; }

        /// <summary>
        /// The single-image overload returns nothing, while the batch overload returns a read-only
        /// collection of image models.
        /// </summary>
        void AddChildImageModels(IDAMImageModel image);
        IReadOnlyCollection<IDAMImageModel> AddChildImageModels(IEnumerable<IDAMImageModel> images);
        void AddToShortcuts(DBFavoriteAliasWrapper alias);
        Task BindImagesToNodeAsync(List<IDAMImageModel> images);
        void ChangeVisibility(bool isVisible);
        bool ContainsImage(IDAMImageModel imageModel);
        void CreateChildNode();

        IEnumerable<IDAMImageModel> GetAllVisibleNodeImages();
        List<IDAMImageModel> GetFilteredNodeImages();
        string GetFullName();
        int GetImagesCount();
        bool GetIsDropAllowed();

        bool HasImages();
        bool HasVisibleImages();

        void ImportImages(IReadOnlyCollection<IDAMImageModel> addedImages);

        void NavigateAllPhotosCollection();

        void RaiseGalleryImagesRemoved(IReadOnlyCollection<IDAMImageModel> images);

        void RaiseGalleryImagesAddedToEnd(IEnumerable<IDAMImageModel> imageModels);

        /// <summary>
        /// updateImagesCount defaults to true, so a caller has to pass false explicitly to skip the
        /// count update.
        /// </summary>
        void RaiseImagesRemoved(IReadOnlyCollection<IDAMImageModel> imageModels, bool updateImagesCount = true);

        void RaiseNodeRenamed();

        void RaiseTitleChanged();

        void Remove();

        void Remove(bool refreshImagesCount);

        void RemoveFromCache();

        void RemoveFromShortcuts();

        /// <summary>
        /// raiseImagesRemoved defaults to true, so a caller that sends its own removal notice
        /// passes false.
        /// </summary>
        void RemoveImagesFromNode(IReadOnlyCollection<IDAMImageModel> imageModels, bool raiseImagesRemoved = true);

        Task RenameAsync(string newName);

        void Select();

        /// <summary>
        /// Takes one filter key/value pair and a checked flag, so filters are switched on or off
        /// one at a time.
        /// </summary>
        void SetFilterSettings(KeyValuePair<FilterTypeEnum, string> attributesFilter, bool isChecked);

        Task SetImagesFromDBAsync(IEnumerable<IDAMImageModel> images);

        void SetRawJpgFilterSettings(RawJpgPairDisplayOptions rawJpgPairDisplayOption);

        void SetSortSettings(SortSettingsDataModel sortSettings);

        void StartEditName();

        string ToString();

        void UnbindImagesFromNode(List<IDAMImageModel> images);

        void UpdateImagesCount();

        void CheckWastePhotos(long removedPathId);
    }
}
