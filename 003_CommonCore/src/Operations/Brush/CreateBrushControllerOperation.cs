/*
 * Operation that asks the processing manager to create a brush controller for the layer id
 * captured at construction.
 */
using Common.Core.Interfaces;


namespace Common.Core.Operations.Brush
{
    internal class CreateBrushControllerOperation : ProcessingOperation
    {
        #region properties 

        uint LayerID { get; set; }

        #endregion

        #region constructor

        public CreateBrushControllerOperation(uint layerID)
        {
            LayerID = layerID;
        }

        #endregion

        #region public 

        public override void Execute(IProcessingExtended processingManager)
        {
            // Skipped when the manager is null.
            processingManager?.CreateMiplBrushController(LayerID);
        }

        #endregion
    }
}
