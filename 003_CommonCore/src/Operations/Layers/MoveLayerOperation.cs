/*
 * Reorders one layer when the queue reaches it. It runs after every operation enqueued before it
 * and hands both IDs unchanged to MoveLayer.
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
    /// Moves a layer over another.
    /// </summary>
    public class MoveLayerOperation : ProcessingOperation
    {
        private uint LayerID { get; }
        /// <summary>
        /// The ID of the layer this one is placed over, not a position number.
        /// </summary>
        private uint MoveOverLayerID { get; }

        public MoveLayerOperation(uint layerID, uint moveOverLayerID)
        {
            LayerID = layerID;
            MoveOverLayerID = moveOverLayerID;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            processingManager.MoveLayer(LayerID, MoveOverLayerID);
        }
    }
}
