/*
 * Fluent operation that applies a memento to a stateful target. Its setters return the operation
 * so calls chain, and Execute yields a result holding a state and the operation.
 */
using Common.Infrastructure.Json;
using Common.Infrastructure.Models.LUTCollection;
using MiplWrapper;

namespace Common.Core.Interfaces
{
	public interface IRevertibleOperation
	{
		IRevertibleOperation SetTarget(IStatefullObject target);

		IRevertibleOperation SetState(IMemento state);

		IRevertibleOperationResult Execute();

		IRevertibleOperation ContinueWith(IRevertibleOperation operation);

		IStatefullObject GetTarget();
	}

	public interface IRevertibleOperationResult
	{
		IMemento State { get; }
		IRevertibleOperation Operation { get; }
		IRevertibleOperationResult PartResult { get; set; }
	}

	public interface IRevertibleOperation<TDTO, TManager> : IRevertibleOperation
	{
		new IRevertibleOperation<TDTO, TManager> SetTarget(IStatefullObject<TDTO> target);

		new IRevertibleOperation<TDTO, TManager> SetState(IMemento<TDTO> state);

		/// <summary>
		/// The typed form narrows target and state to TDTO and adds a manager of type TManager.
		/// </summary>
		IRevertibleOperation<TDTO, TManager> SetManager(TManager manager);
	}
}
