using Common.Core.Interfaces;
using MiplWrapper;

namespace Common.Core.DataModels.Parameters
{
    /// <summary>
    /// A layer whose blend mode changed, and its new blend mode.
    /// </summary>
    public class LayerBlendModeChangedParameters
    {
        public LayerBlendModeChangedParameters(ILayer layer, MiplBlendMode blendMode)
        {
            Layer = layer;
            BlendMode = blendMode;
        }

        public ILayer Layer { get; }

        public MiplBlendMode BlendMode { get; }
    }
}
