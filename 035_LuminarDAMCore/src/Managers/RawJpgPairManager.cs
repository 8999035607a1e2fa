using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Extensions;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// How the RAW and JPG files of one shot are shown, and the twins of the images selected.
    /// </summary>
    public class RawJpgPairManager : IRawJpgPairManager
    {
        public RawJpgPairDisplayOptions RawJpgPairDisplayOption { get; set; }

        public List<IDAMImageModel> GetMultiSelectedWithAllPairs(IEnumerable<IDAMImageModel> selectedImages)
        {
            List<IDAMImageModel> selected = selectedImages.OrEmptyIfNull().ToList();
            IEnumerable<IDAMImageModel> twins = selected.Select(x => (x.RawJpgPairProcessor as RawJpgPairProcessor)?.GetTwin(x)).Where(x => x != null);
            return selected.Concat(twins).Distinct().ToList();
        }
    }
}
