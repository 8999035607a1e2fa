/*
 * Finishes the clone and stamp brush in the processing manager and returns the full stamped image
 * as the operation's result.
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

namespace Common.Core.Operations.CloneAndStamp
{
    /// <summary>
    /// Finishes clone and stamp and gives the stamped result.
    /// </summary>
    public class CompleteCloneAndStampOperation : ProcessingOperationWaitable<IMiplImage>
    {
        protected override IMiplImage ExecuteOperation(IProcessingExtended processingManager)
        {
            // The brush is finished before the result is read, so the returned image includes the
            // last strokes.
            processingManager.FinishCloneAndStampBrush();
            return processingManager.GetCloneAndStampFullResult();
        }
    }
}
