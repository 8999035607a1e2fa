using Common.ImageProcessing.Primitives;

namespace Luminar5.Core.Layers
{
    /// <summary>
    /// Adds, removes and copies layers, addressing existing ones by their string id.
    /// </summary>
    public interface ILayerManipulator
    {
        void CreateLayer(string filePath, float opacity, IMiplBlendMode blendMode, ScaleMode scaleMode);
        void RemoveLayer(string layerId);
        void DublicateLayer(string layerId);
    }
}
