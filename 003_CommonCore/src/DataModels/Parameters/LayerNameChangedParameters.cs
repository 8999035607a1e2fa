namespace Common.Core.DataModels.Parameters
{
    /// <summary>
    /// A layer that was renamed, and its new name.
    /// </summary>
    public class LayerNameChangedParameters
    {
        public LayerNameChangedParameters(uint layerId, string name)
        {
            LayerId = layerId;
            Name = name;
        }

        public uint LayerId { get; }

        public string Name { get; }
    }
}
