/*
 * Carries the brackets and HDR merge settings passed along on navigation to HDR merging, as a
 * struct of public fields.
 */
using System.Collections.Generic;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Models;

namespace Luminar.UI.Models
{
    public struct HdrMergeNavigationParams
    {
        public List<IDAMImageModel> Images;
        public IAsyncEnumerable<IBracketViewModel> Brackets;

        public HdrMergeSettings HDRSettings;

        public HdrMergeNavigationParams(IAsyncEnumerable<IBracketViewModel>? brackets, HdrMergeSettings hdrSettings)
        {
            Brackets = brackets;
            HDRSettings = hdrSettings;
            
            // Images is not a constructor argument and starts null.
            Images = null;
        }
    }
}
