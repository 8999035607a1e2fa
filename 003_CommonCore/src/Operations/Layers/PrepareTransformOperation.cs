/*
 * Asks the processing for the two images a transform is edited over: the layer's own image and a
 * render of what lies behind it. Both come back in one TransformImages through the waitable task,
 * after the queue has run every operation enqueued before this one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Media;
using Common.Core.DataModels.Parameters;
using Common.Core.DTO;
using Common.Core.Interfaces;
using Common.Infrastructure.Models.FlipRotate;
using MiplWrapper;

namespace Common.Core.Operations.Layers
{
    /// <summary>
    /// Renders the images a layer transform is edited over.
    /// </summary>
    public class PrepareTransformOperation : ProcessingOperationWaitable<TransformImages>
    {
        private uint LayerID { get; }
        /// <summary>
        /// Its ProcessingSize sets the size the layer's image is requested at; null settings
        /// request Size.Empty.
        /// </summary>
        private ImageProcessorSettingsWrapper ForegroundSettings { get; }
        /// <summary>
        /// Handed whole to the processor's Render to make the background image.
        /// </summary>
        private ImageProcessorSettingsWrapper BackgroundSettings { get; }
        private FlipRotateInfo FlipRotateInfo { get; }

        public PrepareTransformOperation(uint layerID, ImageProcessorSettingsWrapper foregroundSettings, ImageProcessorSettingsWrapper backgroundSettings, FlipRotateInfo flipRotateInfo)
        {
            LayerID = layerID;
            ForegroundSettings = foregroundSettings;
            BackgroundSettings = backgroundSettings;
            FlipRotateInfo = flipRotateInfo;
        }

        protected override TransformImages ExecuteOperation(IProcessingExtended processingManager)
        {
            return processingManager.PrepareTransform(LayerID, ForegroundSettings, BackgroundSettings, FlipRotateInfo);
        }
    }
}
