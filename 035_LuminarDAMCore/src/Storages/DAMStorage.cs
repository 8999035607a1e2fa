using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Core.Storages
{
    /// <summary>
    /// What a catalogue has loaded: its image models, its root folder and the image selected.
    /// </summary>
    public class DAMStorage
    {
        public ImageCache ImageCache { get; } = new ImageCache();

        public FolderNodeModel RootFolder { get; set; }

        public IDAMImageModel SelectedModel { get; set; }

        public void ClearCache()
        {
            ImageCache.Clear();
        }
    }
}
