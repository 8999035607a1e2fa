namespace Common.Core.DataModels.Parameters
{
    /// <summary>
    /// A layer that was moved, and the layer it was moved over.
    /// </summary>
    public class LayerMovedParameters
    {
        public LayerMovedParameters(uint movedLayerID, uint movedOverLayerID)
        {
            MovedLayerID = movedLayerID;
            MovedOverLayerID = movedOverLayerID;
        }

        public uint MovedLayerID { get; }

        public uint MovedOverLayerID { get; }
    }
}
