// Stand-in for the Windows app store's install of a video codec pack (linked into 062). The store
// is not here: no pack is bought or installed, so every install ends as an unpaid one does.
using System.Threading.Tasks;

namespace Luminar.UI.Services
{
    public class CodecPackStore
    {
        /// <summary>
        /// Gives whether the store installed the pack of this id; here, never.
        /// </summary>
        public Task<bool> InstallAsync(string packageId)
        {
            return Task.FromResult(false);
        }
    }
}
