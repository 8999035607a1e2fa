using Common.Infrastructure.Enums;

namespace Common.Infrastructure.ImageProcessing.Layers
{
    /// <summary>
    /// The kind of layer a filter's items are shown for: its type and whether it is a raw layer.
    /// Compared by value, so equal contents mean the same layer kind.
    /// </summary>
    public readonly record struct LayerInfo(LayerTypeEnum LayerType, bool IsRaw);
}
