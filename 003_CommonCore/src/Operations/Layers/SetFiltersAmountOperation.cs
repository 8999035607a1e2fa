/*
 * Sets how strongly one layer's filters apply when the queue reaches it.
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
    /// Sets how strongly a layer's filters apply.
    /// </summary>
    public class SetFiltersAmountOperation : ProcessingOperation
    {
        private uint LayerID { get; }
        private double Amount { get; }

        public SetFiltersAmountOperation(uint layerID, double amount)
        {
            LayerID = layerID;
            Amount = amount;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            // Narrowed from double to float here. For example, 0.1 becomes the nearest float,
            // 0.100000001, so a value read back can differ slightly from the one set.
            processingManager.SetFiltersAmount(LayerID, (float)Amount);
        }
    }
}
