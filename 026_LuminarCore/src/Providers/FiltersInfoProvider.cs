/*
 * Returns the embedded EffectsInfo resource bytes as the filters information.
 */
using Common.Core.Interfaces.Filters;

namespace Luminar.Core.Providers
{
    public class FiltersInfoProvider : IFiltersInfoProvider
    {
        public byte[] GetFiltersInfo()
        {
            return Resource.EffectsInfo;
        }
    }
}
