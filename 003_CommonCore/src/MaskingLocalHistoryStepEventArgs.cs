using System.Collections.Generic;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;

namespace Common.Core
{
    /// <summary>
    /// A masking step that the history has moved to, with the found objects that each mask tool
    /// had in the mask at that step.
    /// </summary>
    public class MaskingLocalHistoryStepEventArgs : LocalHistoryStepEventArgs
    {
        public MaskingLocalHistoryStepEventArgs(IReadOnlyDictionary<MaskingType, IReadOnlyList<AIMaskingObject>> maskingObjects)
        {
            MaskingObjects = maskingObjects;
        }

        public IReadOnlyDictionary<MaskingType, IReadOnlyList<AIMaskingObject>> MaskingObjects { get; }
    }
}
