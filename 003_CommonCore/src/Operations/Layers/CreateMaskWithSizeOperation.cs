/*
 * Holds a layer ID and a fill value and passes both unchanged to CreateMaskWithSize. No size is
 * passed, so the mask's size is decided inside the processing manager.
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
    /// Gives a layout a mask filled with one value.
    /// </summary>
    public class CreateMaskWithSizeOperation : ProcessingOperation
    {
        private uint LayerID { get; }
        private float Value { get; }

        public CreateMaskWithSizeOperation(uint layerID, float value)
        {
            LayerID = layerID;
            Value = value;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            processingManager.CreateMaskWithSize(LayerID, Value);
        }
    }
}
