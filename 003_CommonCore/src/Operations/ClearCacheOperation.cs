/*
 * Operation that asks the processing manager to clear its cache; a null manager is skipped.
 */
using Common.Core.Interfaces;

namespace Common.Core.Operations
{
	public class ClearCacheOperation : ProcessingOperation
	{
		public override void Execute(IProcessingExtended processingManager)
		{
			processingManager?.ClearCache();
		}
	}
}
