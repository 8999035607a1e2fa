/*
 * Removes images from the catalogue of the container that is current, either a list it is given or
 * every image in that container's Lost Edits smart filter. It hands them to the container's images
 * manager and does not wait for the removal to end.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Common.Extensions;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// The edited images of the current catalogue whose files are lost.
    /// </summary>
    public class LostEditsManger : ILostEditsManger
    {
        private readonly MainContainer _mainContainer;

        public LostEditsManger(MainContainer mainContainer)
        {
            _mainContainer = mainContainer;
        }

        /// <summary>
        /// Does nothing when no container is current; the removal is not awaited, and its errors
        /// are logged instead of thrown.
        /// </summary>
        public void RemoveImages(List<IDAMImageModel> images)
        {
            _mainContainer.CurrentNodeContainer?.ImagesManager.RemoveImagesFromCatalogImmediately(images).DontAwaitLogError();
        }

        public void RemoveAllImages()
        {
            LuminarContainer catalogue = _mainContainer.CurrentNodeContainer;
            // The filter's images are copied to a list with ToList before they are handed on; with
            // no current container both this line and the next do nothing.
            List<IDAMImageModel> images = catalogue?.NodeManager.GetSmartFilterModel(DefaultSmartFiltersEnum.LostEdits).Images.ToList();
            catalogue?.ImagesManager.RemoveImagesFromCatalogImmediately(images).DontAwaitLogError();
        }
    }
}
