using Common.Core.Interfaces;

namespace Common.Core.DataModels.Parameters
{
    /// <summary>
    /// A layer whose opacity changed, and its new opacity from 0 to 1.
    /// </summary>
    public class LayerOpacityChangedParameters
    {
        public LayerOpacityChangedParameters(ILayer layer, double opacity)
        {
            Layer = layer;
            Opacity = opacity;
        }

        public ILayer Layer { get; }

        public double Opacity { get; }
    }
}
