/*
 * Waitable operation that installs an image processor on the processing manager and completes with
 * true.
 */
using Common.Core.Interfaces;
using Common.Core.Processing;
using MiplWrapper;
using System;

namespace Common.Core.Operations
{
	public class SetMiplProcessorOperation : ProcessingOperationWaitable<bool>
	{
		private MiplImageProcessor Processor { get; set; }

		public SetMiplProcessorOperation(MiplImageProcessor processor)
		{
			// A null processor is rejected here with NullReferenceException, so Execute never
			// hands null to the manager.
			Processor = processor ?? throw new NullReferenceException();
		}

		protected override bool ExecuteOperation(IProcessingExtended processingManager)
		{
			processingManager.SetMiplProcessor(Processor);
			return true;
		}
	}
}
