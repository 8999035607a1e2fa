using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Interfaces.Managers
{
    /// <summary>
    /// Copy, paste, sync and reset of adjustments between images.
    /// </summary>
    public interface IAdjustmentManager
    {
        string MiplStateVersion { get; }

        /// <summary>
        /// Occurs after image state changed and new state was loaded in MiplImage
        /// </summary>
        event Action CurrentImageStateUpdated;

        /// <summary>
        /// The Can methods come in matching pairs with the actions: paste, sync and reset.
        /// </summary>
        void PasteAdjustments(CancellationToken token);

        void SyncAdjustments(CancellationToken token);

        Task ResetAdjustmentAsync(CancellationToken token);

        void CopyAdjustmentFromSelectedImage();

        bool CanResetAdjustment();

        bool CanSyncAdjustment();

        bool CanPasteAdjustment();

        /// <summary>
        /// Applying current image development state to the MiplImage
        /// </summary>
        Task CurrentImageUpdateAsync(IList<IDAMImageModel> images);
        /// <summary>
        /// Applies each state in the dictionary to its image; the dictionary keys keep one state
        /// per image.
        /// </summary>
        Task AddStatesToImagesAsync(Dictionary<IDAMImageModel, IDBImageStateWrapper> imagesStates, CancellationToken cancellationToken);
    }
}
