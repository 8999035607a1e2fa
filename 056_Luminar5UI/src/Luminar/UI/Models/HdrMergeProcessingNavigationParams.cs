/*
 * Has the same shape as the HDR merge navigation parameters but holds HdrMergeProcessingSettings,
 * and it also accepts a nullable brackets sequence.
 */
using System.Collections.Generic;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Models;
using LuminarAI.Core.Models;


namespace Luminar.UI.Models
{

    public struct HdrMergeProcessingNavigationParams
    {
        public List<IDAMImageModel> Images;
        public IAsyncEnumerable<IBracketViewModel> Brackets;

        public HdrMergeProcessingSettings HDRSettings;

        public HdrMergeProcessingNavigationParams(IAsyncEnumerable<IBracketViewModel>? brackets, HdrMergeProcessingSettings hdrSettings)
        {
            Brackets = brackets;
            HDRSettings = hdrSettings;

            // Images starts null here and must be assigned separately.
            Images = null;
        }
    }
}
