using Common.Core.Interfaces;

namespace Common.Core.DataModels.Parameters
{
    /// <summary>
    /// A layer that was added, and the layer it was placed after.
    /// </summary>
    public class LayerAddedParameters
    {
        public LayerAddedParameters(ILayer layer, uint afterLayerID)
        {
            Layer = layer;
            AfterLayerID = afterLayerID;
        }

        public ILayer Layer { get; }

        public uint AfterLayerID { get; }
    }
}
