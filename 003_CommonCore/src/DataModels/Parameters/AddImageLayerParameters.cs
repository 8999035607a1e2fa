using System;
using MiplWrapper;

namespace Common.Core.DataModels.Parameters
{
    /// <summary>
    /// A new image layer: its image and name, the file it came from, the layer it goes after and, for a layer restored from history, its history id.
    /// </summary>
    public class AddImageLayerParameters
    {
        public AddImageLayerParameters(IMiplImage miplImage, string layerName, string fileName, uint layerAfterId)
        {
            MiplImage = miplImage;
            LayerName = layerName;
            FileName = fileName;
            LayerAfterId = layerAfterId;
            ImageMappingMode = ImageMappingModes.NoMappingMode;
        }

        public AddImageLayerParameters(IMiplImage miplImage, string layerName, string fileName, uint layerAfterId, Guid historyId)
            : this(miplImage, layerName, fileName, layerAfterId)
        {
            HistoryId = historyId;
        }

        public AddImageLayerParameters(IMiplImage miplImage, string layerName, string fileName, uint layerAfterId, ImageMappingModes imageMappingMode)
            : this(miplImage, layerName, fileName, layerAfterId)
        {
            ImageMappingMode = imageMappingMode;
        }

        public AddImageLayerParameters(IMiplImage miplImage, string layerName, string fileName, uint layerAfterId, bool isHiddenLayer, bool isProcessingResult = false)
            : this(miplImage, layerName, fileName, layerAfterId)
        {
            IsHiddenLayer = isHiddenLayer;
            IsProcessingResult = isProcessingResult;
        }

        public IMiplImage MiplImage { get; }

        public string LayerName { get; }

        public string FileName { get; }

        public uint LayerAfterId { get; }

        public Guid? HistoryId { get; }

        public ImageMappingModes ImageMappingMode { get; }

        public bool IsHiddenLayer { get; }

        /// <summary>
        /// The image was made by the processing, as a clone-and-stamp result is, not read from a file.
        /// </summary>
        public bool IsProcessingResult { get; }
    }
}
