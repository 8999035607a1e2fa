/*
 * Supplies the effects info stored in Resources as raw bytes.
 */
using Common.Core.Interfaces.Filters;

namespace Luminar4.Core.Providers
{
  public class L4FiltersInfoProvider : IFiltersInfoProvider
  {
    public byte[] GetFiltersInfo()
    {
      return Resources.EffectsInfo;
    }
  }
}
