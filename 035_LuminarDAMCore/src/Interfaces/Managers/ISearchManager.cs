using System.Collections.Generic;

namespace Luminar.DAM.Core.Interfaces.Managers
{
    /// <summary>
    /// The catalogue's search, which the main content holds: it shows a search's images.
    /// </summary>
    public interface ISearchManager
    {
        /// <summary>
        /// Shows the open catalogue's images of the guids given in the gallery, as the search's node.
        /// </summary>
        void ShowResults(IEnumerable<string> imageGuids);
    }
}
