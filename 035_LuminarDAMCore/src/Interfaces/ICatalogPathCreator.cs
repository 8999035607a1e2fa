using System.Threading.Tasks;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// Gives the path of the catalog to open at start-up.
    /// </summary>
    public interface ICatalogPathCreator
    {
        Task<string> CreateAsync();
    }
}
