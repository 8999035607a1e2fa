using Luminar.DAM.Infrastructure.Common;

namespace Luminar4.Core.Providers
{
  /// <summary>
  /// The paths of a product that keeps its catalogs in the default catalog format, such as the
  /// previous version the migrator reads from.
  /// </summary>
  public class L4PathsProvider : DAMPathsProvider
  {
    public L4PathsProvider(string applicationName)
      : base(applicationName)
    {
    }
  }
}
