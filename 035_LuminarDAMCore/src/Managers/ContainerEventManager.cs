/*
 * Gathers the gallery and import events of one LuminarContainer in one place. Factory methods
 * build event argument objects bound to that container, and matching Raise methods pass them to
 * subscribers. Callers create args with a Create method and hand them to the Raise method of the
 * event they mean. Apart from the container and the subscriber lists, the manager keeps no state.
 * Each Raise method does nothing when no one is subscribed. Otherwise the handlers run
 * synchronously on the caller's thread in subscription order, so an exception in one handler stops
 * the later ones and reaches the caller.
 */
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.EventArgs;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using System;
using System.Collections.Generic;


namespace Luminar.DAM.Core.Managers
{
    public class ContainerEventManager
    {
        /// <summary>
        /// The container that every args object built here is tied to. It is fixed at construction.
        /// </summary>
        private readonly LuminarContainer _luminarContainer;
        public LuminarContainer LuminarContainer => _luminarContainer;

        public ContainerEventManager(LuminarContainer luminarContainer)
        {
            _luminarContainer = luminarContainer;
        }

        /// <summary>
        /// imageModels and addImageModels are passed through as separate collections, and
        /// navigation defaults to off.
        /// </summary>
        public GalleryImagesAddedArgs CreateAddedImagesArgs(IEnumerable<IDAMImageModel> imageModels, 
            IEnumerable<IDAMImageModel> addImageModels,
            ICatalogNodeModel catalogNode, bool needNavigateToGallery = false)
        {
            return new GalleryImagesAddedArgs(_luminarContainer, imageModels, addImageModels, needNavigateToGallery, catalogNode);
        }

        public GalleryImagesAddedToEndArgs CreateAddedToEndImagesArgs(
            IEnumerable<IDAMImageModel> addImageModels,
            ICatalogNodeModel catalogNode)
        {
            return new GalleryImagesAddedToEndArgs(_luminarContainer, addImageModels, catalogNode);
        }

        /// <summary>
        /// This args type feeds both RaiseGalleryImagesUpdated and RaiseVirtualCopiesAdded.
        /// </summary>
        public GalleryImagesUpdatedArgs CreateImagesUpdatedArgs(IEnumerable<IDAMImageModel> imageModels, ImagesUpdateModeEnum updateMode, ICatalogNodeModel catalogNode, bool needNavigateToGallery = false)
        {
            return new GalleryImagesUpdatedArgs(_luminarContainer, imageModels, updateMode, needNavigateToGallery, catalogNode);
        }

        /// <summary>
        /// This args type serves both RaiseGalleryImagesRemoved and RaiseVirtualCopiesRemoved.
        /// </summary>
        public GalleryImagesRemovedArgs CreateImagesRemovedArgs(IReadOnlyCollection<IDAMImageModel> imageModels, ICatalogNodeModel catalogNode)
        {
            return new GalleryImagesRemovedArgs(_luminarContainer, imageModels, catalogNode);
        }

        public ImagesTrashedArgs CreateImagesTrashedArgs(List<IDAMImageModel> imageModels, bool needToUpdateGallery)
        {
            return new ImagesTrashedArgs(_luminarContainer, imageModels, needToUpdateGallery);
        }

        #region Public Events

        public event Action<GalleryImagesAddedArgs> GalleryImagesAdded;
        public event Action<GalleryImagesAddedToEndArgs> GalleryImagesAddedToEnd;
        public event Action<GalleryImagesUpdatedArgs> GalleryImagesUpdated;
        public event Action<GalleryImagesUpdatedArgs> VirtualCopiesAdded;
        public event Action<GalleryImagesRemovedArgs> VirtualCopiesRemoved;
        public event Action<GalleryImagesRemovedArgs> GalleryImagesRemoved;
        public event Action<ImagesTrashedArgs> ImagesTrashed;
        /// <summary>
        /// ImagesRemovedArgs has no factory here, so callers build it themselves.
        /// </summary>
        public event Action<ImagesRemovedArgs> ImagesRemoved;
        /// <summary>
        /// Carries a bare index rather than a container-bound args object.
        /// </summary>
        public event Action<int> ImportIndexIncremented;

        #endregion


        #region Public Functions

        /// <summary>
        /// The ?.Invoke reads the delegate once, so a handler unsubscribing on another thread
        /// cannot cause a call on null.
        /// </summary>
        public void RaiseGalleryImagesAdded(GalleryImagesAddedArgs imagesUpdatedArgs)
        {
            GalleryImagesAdded?.Invoke(imagesUpdatedArgs);
        }
        public void RaiseGalleryImagesAddedToEnd(GalleryImagesAddedToEndArgs imagesUpdatedArgs)
        {
            GalleryImagesAddedToEnd?.Invoke(imagesUpdatedArgs);
        }
        public void RaiseGalleryImagesUpdated(GalleryImagesUpdatedArgs imagesUpdatedArgs)
        {
            GalleryImagesUpdated?.Invoke(imagesUpdatedArgs);
        }

        public void RaiseVirtualCopiesAdded(GalleryImagesUpdatedArgs imagesUpdatedArgs)
        {
            VirtualCopiesAdded?.Invoke(imagesUpdatedArgs);
        }

        public void RaiseVirtualCopiesRemoved(GalleryImagesRemovedArgs imagesRemovedArgi)
        {
            VirtualCopiesRemoved?.Invoke(imagesRemovedArgi);
        }

        public void RaiseGalleryImagesRemoved(GalleryImagesRemovedArgs imagesRemovedArgi)
        {
            GalleryImagesRemoved?.Invoke(imagesRemovedArgi);
        }

        public void RaiseImagesTrashed(ImagesTrashedArgs imagesTrashedArgs)
        {
            ImagesTrashed?.Invoke(imagesTrashedArgs);
        }

        public void RaiseImagesRemoved(ImagesRemovedArgs imagesRemovedArgi)
        {
            ImagesRemoved?.Invoke(imagesRemovedArgi);
        }

        public void RaiseImportIndexIncremented(int currentIndex)
        {
            ImportIndexIncremented?.Invoke(currentIndex);
        }

        #endregion
    }
}
