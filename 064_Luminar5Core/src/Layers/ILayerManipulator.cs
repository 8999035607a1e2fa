/*
 * Redeclares the shared layer-manipulator contract's create-from-file, remove and duplicate
 * members with new, so callers using this interface see these versions instead of the base ones.
 */
using Common.ImageProcessing.Primitives;

namespace Luminar5.Core.Layers
{
    public interface ILayerManipulator : global::Common.Core.Interfaces.ILayerManipulator
    {
        new void CreateLayer(string filePath, float opacity, IMiplBlendMode blendMode, ScaleMode scaleMode, global::Common.Core.Interfaces.ICacheManager cacheManager, bool isForce = false);
        new void RemoveLayer(string layerId, string name);
        new void DublicateLayer(string layerId, string name);
    }
}
