using System.Threading.Tasks;
using Luminar.GuidedTutorial.Models;

namespace Luminar.GuidedTutorial.Services
{
    /// <summary>
    /// Opens a guided tutorial by id or model.
    /// </summary>
    public interface IGuidedTutorialLauncher
    {
        /// <summary>
        /// Opens the tutorial with the given id.
        /// </summary>
        Task<bool> OpenAsync(string tutorialId);

        /// <summary>
        /// Opens the tutorial carousel for the given model.
        /// </summary>
        void Open(GuidedTutorialModel model);
    }
}
