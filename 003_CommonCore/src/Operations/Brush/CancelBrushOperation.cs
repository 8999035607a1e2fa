/*
 * Operation that calls CancelBrush on the manager and returns true, even when the manager is null.
 */
using Common.Core.Interfaces;


namespace Common.Core.Operations.Brush
{
    internal class CancelBrushOperation : ProcessingOperationWaitable<bool>
    {
        protected override bool ExecuteOperation(IProcessingExtended processingManager)
        {
            processingManager?.CancelBrush();
            return true;
        }
    }
}
