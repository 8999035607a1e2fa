/*
 * Attaches extra data to one named effect parameter when the queue reaches it. The parameter is
 * found by filter ID, effect ID and name.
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
    /// Sets the optional data, such as a texture, of an effect parameter.
    /// </summary>
    public class SetOptionalDataParameterOperation : ProcessingOperation
    {
        private uint FilterID { get; }
        private uint EffectID { get; }
        private string ParameterName { get; }
        /// <summary>
        /// Typed as object, so nothing here checks its kind. It reaches SetParameterOptionalData
        /// unchanged, and only the processor decides what it accepts.
        /// </summary>
        private object OptionalData { get; }

        public SetOptionalDataParameterOperation(uint filterID, uint effectID, string parameterName, object optionalData)
        {
            FilterID = filterID;
            EffectID = effectID;
            ParameterName = parameterName;
            OptionalData = optionalData;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            processingManager.SetParameterOptionalData(FilterID, EffectID, ParameterName, OptionalData);
        }
    }
}
