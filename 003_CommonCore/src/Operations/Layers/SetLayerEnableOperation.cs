/*
 * Switches one layer or filter on or off when the queue reaches it. Only the enabled flag changes;
 * the layer keeps its place and settings.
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
    /// Switches a layer or filter on or off.
    /// </summary>
    public class SetLayerEnableOperation : ProcessingOperation
    {
        private uint LayerID { get; }
        /// <summary>
        /// true switches the layer on and false switches it off; the value goes unchanged to
        /// SetLayerEnabled.
        /// </summary>
        private bool IsEnabled { get; }

        public SetLayerEnableOperation(uint layerID, bool isEnabled)
        {
            LayerID = layerID;
            IsEnabled = isEnabled;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            processingManager.SetLayerEnabled(LayerID, IsEnabled);
        }
    }
}
