/*
 * Sets one named effect parameter and can drop the processing's render cache in the same queued
 * step. The two calls run back to back, so no other queued operation runs between the change and
 * the cache clear. The cache is left alone unless the caller asks for the clear.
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
    /// Sets a parameter of an effect, and drops the rendered cache when asked.
    /// </summary>
    public class SetEffectParameterOperation : ProcessingOperation
    {
        private uint FilterID { get; }
        private uint EffectID { get; }
        private string ParameterName { get; }
        /// <summary>
        /// A float; it is handed to SetEffectParameter without conversion.
        /// </summary>
        private float Value { get; }
        private bool ClearCache { get; }

        public SetEffectParameterOperation(uint filterID, uint effectID, string parameterName, float value, bool clearCache = false)
        {
            FilterID = filterID;
            EffectID = effectID;
            ParameterName = parameterName;
            Value = value;
            ClearCache = clearCache;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            processingManager.SetEffectParameter(FilterID, EffectID, ParameterName, Value);
            // Runs only after the parameter is set, so nothing is rendered from the cache between
            // the change and the clear.
            if (ClearCache)
            {
                processingManager.ClearCache();
            }
        }
    }
}
