using System.Threading.Tasks;
using Luminar.DAM.Core.Interfaces;

namespace Luminar4.Core.Migration
{
  /// <summary>
  /// Opens the catalog that the start-up migration has just made.
  /// </summary>
  public class MigrationCatalogPathCreator : ICatalogPathCreator
  {
    private readonly string _catalogPath;

    public MigrationCatalogPathCreator(string catalogPath)
    {
      _catalogPath = catalogPath;
    }

    public Task<string> CreateAsync()
    {
      return Task.FromResult(_catalogPath);
    }
  }
}
