using Common.Core.Interfaces.Filters;

namespace Common.Core.DataModels.Filters
{
    /// <summary>
    /// The layer and filter of an updated effect and the effect as it now is, or null when it was
    /// reset.
    /// </summary>
    public class EffectUpdatedParameters
    {
        public EffectUpdatedParameters(uint layerID, uint filterID, IEffectDTO effect)
        {
            LayerID = layerID;
            FilterID = filterID;
            Effect = effect;
        }

        public uint LayerID { get; }

        public uint FilterID { get; }

        public IEffectDTO Effect { get; }
    }
}
