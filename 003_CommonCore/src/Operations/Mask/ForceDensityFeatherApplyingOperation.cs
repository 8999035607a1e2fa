/*
 * Waitable operation that makes the processing manager apply density and feather now, then
 * completes with true.
 */
using Common.Core.Interfaces;

namespace Common.Core.Operations.Mask
{
	internal class ForceDensityFeatherApplyingOperation : ProcessingOperationWaitable<bool>
	{
		protected override bool ExecuteOperation(IProcessingExtended processingManager)
		{
			processingManager?.ForceDensityFeatherApplying();
			return true;
		}
	}
}
