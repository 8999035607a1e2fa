/*
 * Sets one layer's or filter's opacity when the queue reaches it.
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
    /// Sets a layer's or filter's opacity.
    /// </summary>
    public class SetLayerOpacityOperation : ProcessingOperation
    {
        private uint LayerID { get; }
        private double Opacity { get; }

        public SetLayerOpacityOperation(uint layerID, double opacity)
        {
            LayerID = layerID;
            Opacity = opacity;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            // Narrowed to float here. For example, 0.999999999 rounds to 1.0f, so with Normal
            // blending IsLayerNeedBlend then reports that no blend is needed.
            processingManager.SetLayerOpacity(LayerID, (float)Opacity);
        }
    }
}
