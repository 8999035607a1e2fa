using System.Collections.Generic;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// The edited images whose files are lost.
    /// </summary>
    public interface ILostEditsManger
    {
        /// <summary>
        /// Takes the images, and their edits, out of the catalogue.
        /// </summary>
        void RemoveImages(List<IDAMImageModel> images);

        /// <summary>
        /// Takes every image of the Lost Edits shortcut out of the catalogue.
        /// </summary>
        void RemoveAllImages();
    }
}
