/*
 * Holds a new adjustment layer's ID and an optional ID to insert it after, and picks the matching
 * AddAdjustmentLayer overload when the operation runs.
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
    /// Adds an adjustment layer, after the given layer or at the top.
    /// </summary>
    public class AddAdjustmentLayerOperation : ProcessingOperation
    {
        private uint LayerID { get; }
        private uint? InsertAfterID { get; }

        public AddAdjustmentLayerOperation(uint layerID, uint? insertAfterID)
        {
            LayerID = layerID;
            InsertAfterID = insertAfterID;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            // Only a null insertAfterID takes the one-argument overload; any value, 0 included,
            // takes the positioned one.
            if (InsertAfterID.HasValue)
            {
                processingManager.AddAdjustmentLayer(LayerID, InsertAfterID.Value);
            }
            else
            {
                processingManager.AddAdjustmentLayer(LayerID);
            }
        }
    }
}
