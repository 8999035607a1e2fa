using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Luminar.GuidedTutorial.Models;

namespace Luminar.GuidedTutorial.Services
{
    /// <summary>
    /// Loads guided tutorial packages from a directory of tutorial subfolders.
    /// </summary>
    public interface IGuidedTutorialLoader
    {
        /// <summary>
        /// Loads all tutorials from <paramref name="directoryPath"/>.
        /// </summary>
        Task<IReadOnlyList<GuidedTutorialModel>> LoadAsync(
            string directoryPath,
            CancellationToken cancellationToken = default);
    }
}
