/*
 * Runs a queue of ProcessingOperation items. Operations are enqueued one at a time, several at
 * once, or as an awaitable operation whose task yields a typed result. Callers learn of progress
 * through Action properties that they set for render start, render finish, processing stop and
 * operation failure. StopProcessing ends the work, IsProcessingStopped reports it, and the queue
 * is disposable.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Common.Core.Operations;
using Common.Infrastructure.Enums;

namespace Common.Core.Interfaces
{
	public interface IProcessing : IDisposable
	{
		ProcessingTypeEnum ProcessingType { get; }

		Guid Guid { get; }

		bool IsProcessingStopped { get; }

		void EnqueueOperation(ProcessingOperation operation);

		/// <summary>
		/// The only enqueue form that can be awaited; the task completes with the operation's typed
		/// result.
		/// </summary>
		Task<T> EnqueueOperationAsync<T>(ProcessingOperationWaitable<T> operation);

		void EnqueueOperations(IEnumerable<ProcessingOperation> operations);

		Rectangle GetUpdateRect();

		void SetRenderMask(uint idLayout, bool isRenderMask);

		Action<IRenderSetting> RenderStarted { get; set; }

		Action<IRenderResult> RenderFinished { get; set; }

		Action<IProcessing> ProcessingStopped { get; set; }

		/// <summary>
		/// Receives the failure wrapped in event args typed over IDisposable.
		/// </summary>
		Action<IPropagateExceptionEventArgs<IDisposable>> OperationFailed { get; set; }

		void SetMiplImageProcessorUpdateCallback(Action action);

		void StopProcessing();
	}
}
