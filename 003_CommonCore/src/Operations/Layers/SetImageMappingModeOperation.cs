/*
 * Changes how an image layer's picture is placed on the canvas when the queue reaches it. It
 * carries the layer ID, the mapping mode and a rotation flag, and hands all three unchanged to
 * SetImageMappingMode.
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
    /// Sets how an image layer's picture is placed on the canvas.
    /// </summary>
    public class SetImageMappingModeOperation : ProcessingOperation
    {
        private uint LayerID { get; }
        private ImageMappingModes ImageMappingMode { get; }
        /// <summary>
        /// Passed as the third argument of SetImageMappingMode.
        /// </summary>
        private bool IgnoreRotation { get; }

        public SetImageMappingModeOperation(uint layerID, ImageMappingModes imageMappingMode, bool ignoreRotation)
        {
            LayerID = layerID;
            ImageMappingMode = imageMappingMode;
            IgnoreRotation = ignoreRotation;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            processingManager.SetImageMappingMode(LayerID, ImageMappingMode, IgnoreRotation);
        }
    }
}
