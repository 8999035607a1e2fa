/*
 * Waitable operation that runs a caller-supplied function against the processing manager when
 * executed and completes the task with the function's return value.
 */
using Common.Core.Interfaces;
using System;

namespace Common.Core.Operations
{
	public class PauseOperation<T> : ProcessingOperationWaitable<T>
	{
		private Func<IProcessingExtended, T> Function { get; set; }

		public PauseOperation(Func<IProcessingExtended, T> func)
		{
			Function = func;
		}

		protected override T ExecuteOperation(IProcessingExtended processingManager)
		{
			return Function.Invoke(processingManager);
		}
	}
}
