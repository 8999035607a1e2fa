using System.Threading.Tasks;

namespace Luminar.DAM.Core.Interfaces.Tutorial
{
    /// <summary>
    /// provides navigations of tutorial
    /// </summary>
    public interface ITutorialNavigator
    {
        /// <summary>
        /// open tutorial image and hint step
        /// </summary>
        Task OpenTutorialImageAndHintAsync(int? imageId, int? hintId);
    }
}
