/*
 * Reorders one filter when the queue reaches it. It runs after every operation enqueued before it
 * and hands both IDs unchanged to MoveFilter.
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
    /// Moves a filter over another.
    /// </summary>
    public class MoveFilterOperation : ProcessingOperation
    {
        private uint FilterID { get; }
        /// <summary>
        /// The ID of the filter this one is placed over, not a position number.
        /// </summary>
        private uint MoveOverFilterID { get; }

        public MoveFilterOperation(uint filterID, uint moveOverFilterID)
        {
            FilterID = filterID;
            MoveOverFilterID = moveOverFilterID;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            processingManager.MoveFilter(FilterID, MoveOverFilterID);
        }
    }
}
