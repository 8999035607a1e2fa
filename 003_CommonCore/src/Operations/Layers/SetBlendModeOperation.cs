/*
 * Changes how one layer or filter blends when the queue reaches it. Any mode other than Normal
 * makes IsLayerNeedBlend report that the layer needs blending, even at full opacity.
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
    /// Sets how a layer or filter blends.
    /// </summary>
    public class SetBlendModeOperation : ProcessingOperation
    {
        private uint LayerID { get; }
        private MiplBlendMode BlendMode { get; }

        public SetBlendModeOperation(uint layerID, MiplBlendMode blendMode)
        {
            LayerID = layerID;
            BlendMode = blendMode;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            processingManager.SetBlendMode(LayerID, BlendMode);
        }
    }
}
