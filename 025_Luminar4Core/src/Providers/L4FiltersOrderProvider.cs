/*
 * Supplies the default effects order stored in Resources as raw bytes.
 */
using Common.Core.Interfaces.Filters;

namespace Luminar4.Core.Providers
{
  public class L4FiltersOrderProvider : IFiltersOrderProvider
  {
    public byte[] GetFiltersOrder()
    {
      return Resources.MPDefaultEffectsOrder;
    }
  }
}
