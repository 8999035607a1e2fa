/*
 * Operation that calls ResetBrush on the manager and returns true, even when the manager is null.
 */
using Common.Core.Interfaces;


namespace Common.Core.Operations.Brush
{
    internal class ResetBrushOperation : ProcessingOperationWaitable<bool>
    {
        #region protected

        protected override bool ExecuteOperation(IProcessingExtended operationManager)
        {
            operationManager?.ResetBrush();
            return true;
        }

        #endregion
    }
}
