using System.Threading;
using System.Threading.Tasks;

namespace Luminar.GuidedTutorial.Services
{
    /// <summary>
    /// Installs bundled guided tutorials.
    /// </summary>
    public interface IGuidedTutorialInstaller
    {
        /// <summary>
        /// Installs bundled tutorials.
        /// </summary>
        Task InstallAsync(CancellationToken cancellationToken = default);
    }
}
