/*
 * Operation that asks the processing manager to show the given layer's mask in the result image;
 * it has no task, so nothing can wait on it.
 */
using Common.Core.Interfaces;

namespace Common.Core.Operations.Mask
{
	public class ShowMaskLayerInResultOperation : ProcessingOperation
	{
		private uint LayerID { get; set; }

		public ShowMaskLayerInResultOperation(uint layerID)
		{
			LayerID = layerID;
		}

		public override void Execute(IProcessingExtended processingManager)
		{
			processingManager?.ShowMaskLayerInResult(LayerID);
		}
	}
}
