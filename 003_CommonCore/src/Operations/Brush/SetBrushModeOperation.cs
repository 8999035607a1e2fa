/*
 * Operation that sets the brush mode captured at construction on the processing manager; a null
 * manager skips the call.
 */
using Common.Core.Interfaces;
using MiplWrapper;


namespace Common.Core.Operations.Brush
{
    internal class SetBrushModeOperation : ProcessingOperation
    {
        #region properties 

        private BrushModeEnum BrushMode { get; set; }

        #endregion

        #region constructor

        public SetBrushModeOperation(BrushModeEnum brushMode)
        {
            BrushMode = brushMode;
        }
        #endregion

        #region public 

        public override void Execute(IProcessingExtended processingManager)
        {
            processingManager?.SetBrushMode(BrushMode);
        }

        #endregion
    }
}
