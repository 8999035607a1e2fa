/*
 * Read-only payload for a change to the trash mark on a list of images, carrying the container it
 * happened in and whether the gallery should refresh.
 */
using System.Collections.Generic;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.EventArgs
{
    /// <summary>
    /// Images whose trash mark changed, and whether the gallery is to show it.
    /// </summary>
    public class ImagesTrashedArgs
    {
        /// <summary>
        /// This overload leaves the container null, so handlers that read it must allow for null.
        /// </summary>
        public ImagesTrashedArgs(List<IDAMImageModel> imageModels, bool needToUpdateGallery)
            : this(null, imageModels, needToUpdateGallery)
        {
        }

        public ImagesTrashedArgs(LuminarContainer luminarContainer, List<IDAMImageModel> imageModels, bool needToUpdateGallery)
        {
            LuminarContainer = luminarContainer;
            ImageModels = imageModels;
            NeedToUpdateGallery = needToUpdateGallery;
        }

        public LuminarContainer LuminarContainer { get; }

        public List<IDAMImageModel> ImageModels { get; }

        public bool NeedToUpdateGallery { get; }
    }
}
