/*
 * Reads a layer's transform matrix through the processing it is queued on. The result comes back
 * through the task that EnqueueOperationAsync returns, once the queue reaches this operation. The
 * matrix is nullable, so callers must handle a null result.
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
    /// Gives a layer's transform, as the editor or the document holds it.
    /// </summary>
    public class GetTransformMatrixOperation : ProcessingOperationWaitable<Matrix?>
    {
        private uint LayerID { get; }
        /// <summary>
        /// Passed unchanged as the second argument of GetTransformMatrix.
        /// </summary>
        private bool MatrixForDoc { get; }

        public GetTransformMatrixOperation(uint layerID, bool matrixForDoc)
        {
            LayerID = layerID;
            MatrixForDoc = matrixForDoc;
        }

        protected override Matrix? ExecuteOperation(IProcessingExtended processingManager)
        {
            return processingManager.GetTransformMatrix(LayerID, MatrixForDoc);
        }
    }
}
