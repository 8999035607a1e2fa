/*
 * Puts a packed mask onto one layout when the queue reaches it. The bytes go to the processor
 * unchanged, in the same List<byte> form that GetMask returns.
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
    /// Sets a layout's mask from its packed data; null removes it.
    /// </summary>
    public class SetMaskOperation : ProcessingOperation
    {
        private uint LayerID { get; }
        /// <summary>
        /// Held by reference, not copied, so the list should not be changed before the queue runs
        /// this operation.
        /// </summary>
        private List<byte> Mask { get; }

        public SetMaskOperation(uint layerID, List<byte> mask)
        {
            LayerID = layerID;
            Mask = mask;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            processingManager.SetMask(LayerID, Mask);
        }
    }
}
