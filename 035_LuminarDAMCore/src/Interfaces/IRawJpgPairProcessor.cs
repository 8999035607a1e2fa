using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// Pairs a RAW image with the JPG of the same name and folder, so the two show as one.
    /// </summary>
    public interface IRawJpgPairProcessor
    {
        bool TryPair(IDAMImageModel imageModel);

        bool TryUnpair(IDAMImageModel imageModel);

        /// <summary>
        /// Stops tracking the image without undoing its pair.
        /// </summary>
        void Forget(IDAMImageModel imageModel);

        void Clear();
    }
}
