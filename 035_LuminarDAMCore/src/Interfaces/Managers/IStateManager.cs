using Common.ImageProcessing.Primitives;
using Luminar.DAM.Core.DataModels;
using Common.Infrastructure.ApplicationEnvironment;
using Luminar.DAM.Core.Models;
using System;
using System.Threading.Tasks;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Interfaces.Managers
{
    /// <summary>
    /// Owns the per-image edit state. Getters read saved settings, and SetImageStateAsync writes a
    /// new state and raises StateChanged with preview parameters.
    /// </summary>
    public interface IStateManager
    {
        /// <summary>
        /// The state changed event.
        /// </summary>
        event Action<PreviewFromStateParameters> StateChanged;

        /// <summary>
        /// Gets the image state settings for the current image.
        /// </summary>
        /// <param name="model">The model with current image.</param>
        /// <returns>The state settings for the current image.</returns>
        StateSettings GetImageStateSettings(IDAMImageModel model);
        /// <summary>
        /// Gets the image state settings for the current image.
        /// </summary>
        /// <returns>The state settings for the current image.</returns>
        public StateSettings GetCurrentImageStateSettings();

        /// <summary>
        /// Sets the image state asynchronously.
        /// </summary>
        /// <param name="imageState">The image state.</param>
        /// <param name="cropAdjustment">The crop adjustment.</param>
        /// <param name="image">The image.</param>
        /// <param name="stateSaver">The state saver.</param>
        /// <param name="catalogPathsProvider">The catalog paths provider.</param>
        /// <param name="hasChanges">Allow user to save initial state of RAW image just after import.</param>
        Task SetImageStateAsync(CreatedImageState imageState, ICropAdjustment cropAdjustment, IDAMImageModel image, IStateSaver stateSaver, IDAMCatalogPathsProvider catalogPathsProvider, bool hasChanges);
    }
}
