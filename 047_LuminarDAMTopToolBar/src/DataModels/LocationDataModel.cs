using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.TopToolBar.DataModels
{
    /// <summary>
    /// One entry of the breadcrumb: the selected image's file name, or a folder (its node; null
    /// for All Photos), which can be navigated to.
    /// </summary>
    public class LocationDataModel
    {
        public LocationDataModel(string name)
        {
            Name = name;
        }

        public LocationDataModel(string name, CatalogNodeModel nodeModel)
        {
            Name = name;
            NodeModel = nodeModel;
            IsFolder = true;
        }

        public string Name { get; }

        public CatalogNodeModel NodeModel { get; }

        public bool IsFolder { get; }
    }
}
