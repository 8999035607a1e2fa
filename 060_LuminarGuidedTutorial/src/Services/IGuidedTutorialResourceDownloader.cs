using System;
using System.Threading;
using System.Threading.Tasks;
using Luminar.GuidedTutorial.Models;

namespace Luminar.GuidedTutorial.Services
{
    /// <summary>
    /// Downloads on-demand guided tutorial resources.
    /// </summary>
    public interface IGuidedTutorialResourceDownloader
    {
        /// <summary>
        /// Returns <see langword="true"/> if the tutorial's resources are already present.
        /// </summary>
        bool AreResourcesDownloaded(GuidedTutorialModel model);

        /// <summary>
        /// Returns the path where the tutorial's resources are stored.
        /// </summary>
        string GetResourcePath(GuidedTutorialModel model);

        /// <summary>
        /// Downloads any missing resources declared by the tutorial.
        /// </summary>
        Task DownloadResourcesAsync(
            GuidedTutorialModel model,
            IProgress<double> progress,
            CancellationToken cancellationToken);
    }
}
