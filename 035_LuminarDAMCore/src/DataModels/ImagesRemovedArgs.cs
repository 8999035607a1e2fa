/*
 * Read-only event payload that pairs the container the removal happened in with the removed image
 * models; both are stored exactly as passed, with no null checks.
 */
using System.Collections.Generic;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.DataModels
{
    /// <summary>
    /// Images taken out of the catalogue.
    /// </summary>
    public class ImagesRemovedArgs
    {
        public ImagesRemovedArgs(LuminarContainer luminarContainer, IReadOnlyCollection<IDAMImageModel> imageModels)
        {
            LuminarContainer = luminarContainer;
            ImageModels = imageModels;
        }

        public LuminarContainer LuminarContainer { get; }

        public IReadOnlyCollection<IDAMImageModel> ImageModels { get; }
    }
}
