/*
 * Fills one layout's whole mask when the queue reaches it. The layout ID goes unchanged to
 * FillMask.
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

namespace Common.Core.Operations.Mask
{
    /// <summary>
    /// Fills a layout's mask.
    /// </summary>
    public class FillMaskOperation : ProcessingOperation
    {
        private uint LayerID { get; }

        public FillMaskOperation(uint layerID)
        {
            LayerID = layerID;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            processingManager.FillMask(LayerID);
        }
    }
}
