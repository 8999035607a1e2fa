/*
 * Operation that sends one stroke point to the processing manager and returns true whether or not
 * a manager was given.
 */
using Common.Core.Interfaces;
using System.Windows;


namespace Common.Core.Operations.Brush
{
    internal class StrokeOperation : ProcessingOperationWaitable<bool>
    {
        #region properties 

        /// <summary>
        /// System.Windows.Point is a struct, so the stored value is fixed at construction.
        /// </summary>
        Point Point { get; set; }

        #endregion

        #region constructor

        public StrokeOperation(Point point)
        {
            Point = point;
        }

        #endregion

        #region protected 

        protected override bool ExecuteOperation(IProcessingExtended processingManager)
        {
            processingManager?.Stroke(Point);
            return true;
        }

        #endregion

    }
}
