/*
 * Waitable operation that clears the mask of one layer, chosen by ID, and completes its task with
 * true, including when the manager is null.
 */
using Common.Core.Interfaces;

namespace Common.Core.Operations.Mask
{
	public class ClearMaskOperation : ProcessingOperationWaitable<bool>
	{
		private uint LayerID { get; set; }

		public ClearMaskOperation(uint layerID)
		{
			LayerID = layerID;
		}

		protected override bool ExecuteOperation(IProcessingExtended processingManager)
		{
			if (processingManager != null)
			{
				processingManager.ClearMask(LayerID);
			}
			return true;
		}
	}
}
