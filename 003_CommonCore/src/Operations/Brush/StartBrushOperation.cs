/*
 * Operation that calls StartBrush on the processing manager, or does nothing when the manager is
 * null.
 */
using Common.Core.Interfaces;


namespace Common.Core.Operations.Brush
{
    internal class StartBrushOperation : ProcessingOperation
    {
        #region public 

        public override void Execute(IProcessingExtended processingManager)
        {
            processingManager?.StartBrush();
        }

        #endregion
    }
}
