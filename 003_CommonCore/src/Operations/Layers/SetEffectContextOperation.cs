/*
 * Hands the effects a map from layer ID to that layer's image. The processing keeps the dictionary
 * itself rather than a copy, so later changes by the caller show through, and a null map is
 * replaced by an empty one.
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
    /// Gives the effects the image of each layer they work on.
    /// </summary>
    public class SetEffectContextOperation : ProcessingOperation
    {
        private Dictionary<uint, IMiplImage> ImageByLayer { get; }

        public SetEffectContextOperation(Dictionary<uint, IMiplImage> imageByLayer)
        {
            ImageByLayer = imageByLayer;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            processingManager.SetEffectContext(ImageByLayer);
        }
    }
}
