/*
 * Takes no input of its own; when run, it asks the processing manager for a luminosity mask and
 * returns it as the operation's result.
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
    /// Makes a mask from the image's brightness.
    /// </summary>
    public class GetLuminosityMaskOperation : ProcessingOperationWaitable<IMiplMaskImage>
    {
        protected override IMiplMaskImage ExecuteOperation(IProcessingExtended processingManager)
        {
            return processingManager.GetLuminosityMask();
        }
    }
}
