/*
 * Holds an image and a layer ID and, when the operation runs, hands both unchanged to the
 * processing manager's AddImageLayer.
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
    /// Adds an image layer with its image.
    /// </summary>
    public class AddImageLayerOperation : ProcessingOperation
    {
        private IMiplImage Image { get; }
        private uint LayerID { get; }

        public AddImageLayerOperation(IMiplImage image, uint layerID)
        {
            Image = image;
            LayerID = layerID;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            processingManager.AddImageLayer(Image, LayerID);
        }
    }
}
