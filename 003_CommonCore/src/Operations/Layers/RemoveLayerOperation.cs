/*
 * Deletes one layer when the queue reaches it, after every operation enqueued before it. The ID
 * goes unchanged to RemoveLayer.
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
    /// Removes a layer.
    /// </summary>
    public class RemoveLayerOperation : ProcessingOperation
    {
        private uint LayerID { get; }

        public RemoveLayerOperation(uint layerID)
        {
            LayerID = layerID;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            processingManager.RemoveLayer(LayerID);
        }
    }
}
