/*
 * Chooses which kind of pixels is marked over the image when the queue reaches it.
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
    /// Sets which pixels are marked over the image.
    /// </summary>
    public class SetOverlayPixelsTypeOperation : ProcessingOperation
    {
        /// <summary>
        /// No layer ID goes with it: the processing sets the processor's OverlayPixelsType, which
        /// applies to the whole image.
        /// </summary>
        private OverlayPixelsTypeEnum PixelsType { get; }

        public SetOverlayPixelsTypeOperation(OverlayPixelsTypeEnum pixelsType)
        {
            PixelsType = pixelsType;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            processingManager.SetOverlayPixelsType(PixelsType);
        }
    }
}
