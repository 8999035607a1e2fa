/*
 * Waitable operation that removes one layer's mask by ID and completes with true whether or not a
 * manager was given.
 */
using Common.Core.Interfaces;

namespace Common.Core.Operations.Mask
{
	public class RemoveMaskOperation : ProcessingOperationWaitable<bool>
	{
		private uint LayerID { get; set; }

		public RemoveMaskOperation(uint layerID)
		{
			LayerID = layerID;
		}

		protected override bool ExecuteOperation(IProcessingExtended processingManager)
		{
			processingManager?.RemoveMask(LayerID);
			return true;
		}
	}
}
