/*
 * Sets one layer's transform when the queue reaches it. The processing reads the wrapper's Matrix
 * and hands that to the processor.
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
    /// Sets a layer's transform.
    /// </summary>
    public class SetTransformMatrixOperation : ProcessingOperation
    {
        private uint LayerID { get; }
        /// <summary>
        /// Must not be null: the processing reads its Matrix property when the operation runs.
        /// </summary>
        private AffineTransformWrapper Transform { get; }

        public SetTransformMatrixOperation(uint layerID, AffineTransformWrapper transform)
        {
            LayerID = layerID;
            Transform = transform;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            processingManager.SetTransformMatrix(LayerID, Transform);
        }
    }
}
