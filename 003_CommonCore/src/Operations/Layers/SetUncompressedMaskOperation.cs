/*
 * Puts a mask made by the engine onto one layout. Unlike SetMaskOperation, it is waitable, so the
 * caller can await the point where the mask is in place.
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
    /// Sets a mask the engine made onto a layout.
    /// </summary>
    public class SetUncompressedMaskOperation : ProcessingOperationWaitable<bool>
    {
        private uint LayerID { get; }
        /// <summary>
        /// The processing compresses this before it reaches the processor; a null mask is passed on
        /// as null.
        /// </summary>
        private IMiplMaskImage Mask { get; }

        public SetUncompressedMaskOperation(uint layerID, IMiplMaskImage mask)
        {
            LayerID = layerID;
            Mask = mask;
        }

        protected override bool ExecuteOperation(IProcessingExtended processingManager)
        {
            processingManager.SetMask(LayerID, Mask);
            // Reached only once SetMask returns, so a true result means the mask was handed over.
            return true;
        }
    }
}
