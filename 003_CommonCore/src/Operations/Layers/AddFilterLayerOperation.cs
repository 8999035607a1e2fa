/*
 * Adds a filter under a parent layer and, according to a flag, calls either the first-child method
 * or the plain one of the processing manager.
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
    /// Adds a filter to a layer, as its first filter or after the others.
    /// </summary>
    public class AddFilterLayerOperation : ProcessingOperation
    {
        private uint ParentID { get; }
        private uint FilterID { get; }
        private bool IsFirstChild { get; }

        public AddFilterLayerOperation(uint parentID, uint filterID, bool isFirstChild = false)
        {
            ParentID = parentID;
            FilterID = filterID;
            IsFirstChild = isFirstChild;
        }

        public override void Execute(IProcessingExtended processingManager)
        {
            // isFirstChild defaults to false, so callers that leave it out get AddFilterLayer.
            if (IsFirstChild)
            {
                processingManager.AddFilterLayerFirstChild(ParentID, FilterID);
            }
            else
            {
                processingManager.AddFilterLayer(ParentID, FilterID);
            }
        }
    }
}
