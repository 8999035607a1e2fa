/*
 * Adds an effect to a filter, then sets each given parameter on it, and also its optional data
 * when it has any, all through the processing manager.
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
    /// Adds an effect to a filter and sets the given parameters on it.
    /// </summary>
    public class AddEffectOperation : ProcessingOperation
    {
        private IMiplImage Image { get; }
        private uint FilterID { get; }
        private uint EffectID { get; }
        private string EffectName { get; }
        private IEnumerable<EffectDTO> Parameters { get; }

        public AddEffectOperation(IMiplImage image, uint filterID, uint effectID, string effectName, IEnumerable<EffectDTO> parameters = null)
        {
            Image = image;
            FilterID = filterID;
            EffectID = effectID;
            EffectName = effectName;
            Parameters = parameters;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            // The effect must exist before the loop, because each parameter call finds it by
            // FilterID and EffectID.
            processingManager.AddEffect(Image, FilterID, EffectID, EffectName);
            // With no parameters only the effect is added. Each parameter sends GetValue() under
            // its ParamName.
            foreach (var parameter in Parameters ?? Enumerable.Empty<EffectDTO>())
            {
                processingManager.SetEffectParameter(FilterID, EffectID, parameter.ParamName, parameter.GetValue());
                // Optional data is sent only when present, so parameters without it make a single
                // call each.
                if (parameter.OptionalData != null)
                {
                    processingManager.SetParameterOptionalData(FilterID, EffectID, parameter.ParamName, parameter.OptionalData);
                }
            }
        }
    }
}
