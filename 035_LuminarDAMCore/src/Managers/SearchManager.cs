using Luminar.DAM.Core.Interfaces.Managers;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// The catalogue's search, which the main content holds.
    /// </summary>
    public class SearchManager : ISearchManager
    {
    }
}
