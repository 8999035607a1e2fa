using Common.ImageProcessing.Primitives;

namespace Common.Core.Interfaces
{
    /// <summary>
    /// Adds, removes and copies layers of the current image, addressing existing ones by their id.
    /// </summary>
    public interface ILayerManipulator
    {
        void CreateLayer(string filePath, float opacity, IMiplBlendMode blendMode, ScaleMode scaleMode, ICacheManager cacheManager, bool isForce = false);

        void RemoveLayer(string layerId, string name);

        void DublicateLayer(string layerId, string name);
    }
}
