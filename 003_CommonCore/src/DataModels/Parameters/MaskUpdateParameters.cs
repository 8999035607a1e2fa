using System;
using Common.Core.Interfaces;

namespace Common.Core.DataModels.Parameters
{
    /// <summary>
    /// A mask to render again: its layout, the mask state the result belongs to, and whether only its preview is rebuilt and whether it goes to the cache.
    /// </summary>
    public class MaskUpdateParameters
    {
        public MaskUpdateParameters(IProcessingManager processingManager, ILayout layout, Guid maskState, bool isUpdateOnlyPreview, bool isCacheMask)
        {
            ProcessingManager = processingManager;
            Layout = layout;
            MaskState = maskState;
            IsUpdateOnlyPreview = isUpdateOnlyPreview;
            IsCacheMask = isCacheMask;
        }

        public IProcessingManager ProcessingManager { get; }

        public ILayout Layout { get; }

        public Guid MaskState { get; }

        public bool IsUpdateOnlyPreview { get; }

        public bool IsCacheMask { get; }
    }
}
