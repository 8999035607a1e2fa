/*
 * Turns the marking of crushed black pixels on or off when the queue reaches it. The flag sets the
 * processor's ShowColdPixels for the whole image, not for one layer.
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
    /// Shows or hides the marking of crushed black pixels.
    /// </summary>
    public class SetShowColdPixelsOperation : ProcessingOperation
    {
        private bool Show { get; }

        public SetShowColdPixelsOperation(bool show)
        {
            Show = show;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            processingManager.SetShowColdPixels(Show);
        }
    }
}
