/*
 * Common base for operations executed against the extended processing manager.
 */
using Common.Core.Interfaces;

namespace Common.Core.Operations
{
	public abstract class ProcessingOperation : Operation<IProcessingExtended>
	{
	}
}
