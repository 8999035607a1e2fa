using System.Collections.Generic;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Core.Storages
{
    /// <summary>
    /// What a catalogue has loaded: its image models, its root folder, the node the gallery shows
    /// and the images selected.
    /// </summary>
    public class DAMStorage
    {
        public ImageCache ImageCache { get; } = new ImageCache();

        public FolderNodeModel RootFolder { get; set; }

        public CatalogNodeModel CurrentNode { get; set; }

        /// <summary>
        /// The node of the phone's images, in the cloud catalogue.
        /// </summary>
        public LuminarMobileNodeModel LuminarMobileNodeModel { get; set; }

        public IDAMImageModel SelectedModel { get; set; }

        public List<IDAMImageModel> MultiselectedModels { get; set; } = new List<IDAMImageModel>();

        public void ClearCache()
        {
            ImageCache.Clear();
        }
    }
}
