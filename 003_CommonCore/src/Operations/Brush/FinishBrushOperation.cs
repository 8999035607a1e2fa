/*
 * Operation that calls FinishBrush on the manager and then runs a callback supplied by the caller.
 */
using Common.Core.Interfaces;
using System;


namespace Common.Core.Operations.Brush
{
    internal class FinishBrushOperation : ProcessingOperation
    {
        #region fieldrs

        Action _onFinishBrush;

        #endregion

        #region constructor

        public FinishBrushOperation(Action action)
        {
            _onFinishBrush = action;
        }

        #endregion

        #region public 

        public override void Execute(IProcessingExtended processingManager)
        {

            processingManager?.FinishBrush();
            // Runs after FinishBrush returns, within the same Execute call, and still runs when
            // the manager is null.
            _onFinishBrush?.Invoke();
        }

        #endregion
    }
}
