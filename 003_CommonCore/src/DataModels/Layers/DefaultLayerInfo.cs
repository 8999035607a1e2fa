using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing.Layers;

namespace Common.Core.DataModels.Layers
{
    /// <summary>
    /// The layer kinds that filter panels tell apart: an image layer developed from a RAW file,
    /// and one from any other image.
    /// </summary>
    public static class DefaultLayerInfo
    {
        public static readonly LayerInfo RawLayerInfo = new LayerInfo(LayerTypeEnum.Image, true);

        public static readonly LayerInfo JpgLayerInfo = new LayerInfo(LayerTypeEnum.Image, false);
    }
}
