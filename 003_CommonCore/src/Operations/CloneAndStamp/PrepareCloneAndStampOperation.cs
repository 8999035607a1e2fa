/*
 * Asks the processing manager to prepare clone and stamp for one rectangle of the image, rendered
 * at a given result size, and returns the prepared image as the operation's result.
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
    /// Renders the image clone and stamp copies from.
    /// </summary>
    public class PrepareCloneAndStampOperation : ProcessingOperationWaitable<IMiplImage>
    {
        /// <summary>
        /// The rectangle and the size are fixed at construction and passed unchanged each time the
        /// operation runs.
        /// </summary>
        private Rectangle ImageProcessingRect { get; }
        private Size ImageResultSize { get; }

        public PrepareCloneAndStampOperation(Rectangle imageProcessingRect, Size imageResultSize)
        {
            ImageProcessingRect = imageProcessingRect;
            ImageResultSize = imageResultSize;
        }

        protected override IMiplImage ExecuteOperation(IProcessingExtended processingManager)
        {
            return processingManager.PrepareCloneAndStamp(ImageProcessingRect, ImageResultSize, false);
        }
    }
}
