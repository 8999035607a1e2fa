using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// The volumes that hold the catalogue's folders.
    /// </summary>
    public interface IPathManager
    {
        /// <summary>
        /// The volume that holds the path; null when the path names none.
        /// </summary>
        VolumeModel GetVolumeModelForPath(string path);

        /// <summary>
        /// Starts following the drives and shares that come and go.
        /// </summary>
        void Init();
    }
}
