/*
 * Adds an image layer, moves it after the layer named in the parameters, and sets its image
 * mapping mode when one is given.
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
    /// Adds an image layer over the layer it goes after, placed as the parameters say.
    /// </summary>
    public class AddImageLayerAfterLayerOperation : ProcessingOperation
    {
        private uint LayerID { get; }
        private AddImageLayerParameters Parameters { get; }

        public AddImageLayerAfterLayerOperation(uint layerID, AddImageLayerParameters parameters)
        {
            LayerID = layerID;
            Parameters = parameters;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            // Adding must come first, since MoveLayer and SetImageMappingMode both address the
            // layer by the ID it gets here.
            processingManager.AddImageLayer(Parameters.MiplImage, LayerID);
            processingManager.MoveLayer(LayerID, Parameters.LayerAfterId);
            // NoMappingMode skips the call and leaves the layer's mapping as it was added.
            if (Parameters.ImageMappingMode != ImageMappingModes.NoMappingMode)
            {
                processingManager.SetImageMappingMode(LayerID, Parameters.ImageMappingMode, false);
            }
        }
    }
}
