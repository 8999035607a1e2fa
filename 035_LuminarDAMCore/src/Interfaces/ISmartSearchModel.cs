using System.Collections.Generic;
using MiplWrapper;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// The smart search's indexing of the catalogue's images; the main content view model hands it
    /// to the search, which asks it for the images that match a prompt.
    /// </summary>
    public interface ISmartSearchModel
    {
        /// <summary>
        /// The indexed images that match the prompt, best first (their ids are the images' guids).
        /// </summary>
        List<MiplSearchableImage> Search(string prompt);
    }
}
