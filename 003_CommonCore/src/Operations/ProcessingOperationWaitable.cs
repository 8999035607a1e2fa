/*
 * Turns a processing operation into one a caller can await: subclasses supply ExecuteOperation,
 * and Execute completes Task with its result or its exception.
 */
using Common.Core.Interfaces;
using System;
using System.Threading.Tasks;

namespace Common.Core.Operations
{
	public abstract class ProcessingOperationWaitable<T> : ProcessingOperation, ICancelableOperation
	{
		private readonly TaskCompletionSource<T> _tcs = new TaskCompletionSource<T>();
		public Task<T> Task => _tcs.Task;

		protected abstract T ExecuteOperation(IProcessingExtended processingManager);

		public sealed override void Execute(IProcessingExtended processingManager)
		{
			try
			{
				var result = ExecuteOperation(processingManager);
				// TrySetResult leaves the task unchanged if Abort already completed it, so a late
				// result is dropped.
				_tcs.TrySetResult(result);
			}
			catch (Exception ex)
			{
				_tcs.SetException(ex);
			}
		}

		public void Cancel() => _tcs.SetCanceled();

		/// <summary>
		/// Abort completes the task with default(T), so waiters see false, null or zero instead of
		/// an exception, while Cancel leaves it canceled.
		/// </summary>
		public void Abort() => _tcs.TrySetResult(default);
	}
}
