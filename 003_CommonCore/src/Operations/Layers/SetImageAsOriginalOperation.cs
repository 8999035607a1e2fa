/*
 * Replaces the document's original image when the queue reaches it. Operations enqueued before it
 * still work against the previous original.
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
    /// Replaces the document's original image.
    /// </summary>
    public class SetImageAsOriginalOperation : ProcessingOperation
    {
        /// <summary>
        /// Handed unchanged to the processor's SetOriginal through SetImageAsOriginal.
        /// </summary>
        private MiplImageData ImageData { get; }

        public SetImageAsOriginalOperation(MiplImageData imageData)
        {
            ImageData = imageData;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            processingManager.SetImageAsOriginal(ImageData);
        }
    }
}
