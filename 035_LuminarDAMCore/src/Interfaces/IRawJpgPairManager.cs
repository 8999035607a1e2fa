using System.Collections.Generic;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// How the RAW and JPG files of one shot are shown: both, or one of the pair.
    /// </summary>
    public interface IRawJpgPairManager
    {
        RawJpgPairDisplayOptions RawJpgPairDisplayOption { get; set; }

        /// <summary>
        /// The images selected with the twins of those that are one of a pair.
        /// </summary>
        List<IDAMImageModel> GetMultiSelectedWithAllPairs(IEnumerable<IDAMImageModel> selectedImages);
    }
}
