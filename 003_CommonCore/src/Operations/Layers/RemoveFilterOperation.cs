/*
 * Deletes one filter when the queue reaches it. The processing removes a filter with the same
 * processor call it uses for a layer.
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
    /// Removes a filter.
    /// </summary>
    public class RemoveFilterOperation : ProcessingOperation
    {
        /// <summary>
        /// Handed unchanged to RemoveFilter, which passes it on to the processor's RemoveLayer.
        /// </summary>
        private uint FilterID { get; }

        public RemoveFilterOperation(uint filterID)
        {
            FilterID = filterID;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            processingManager.RemoveFilter(FilterID);
        }
    }
}
