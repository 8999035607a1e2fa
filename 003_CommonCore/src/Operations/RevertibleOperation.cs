using Common.Core.Interfaces;
using Common.Core.Models.State;
using System;
using System.Threading.Tasks;
using Common.Core.Enums;

namespace Common.Core.Operations
{
	/// <summary>
	/// Undoable state operation. Target, state and manager must be set before Execute.
	/// </summary>
	public abstract class RevertibleOperation<TDTO, TManager> : IRevertibleOperation<TDTO, TManager>, IRevertibleOperation
	{
		protected IRevertibleOperation _continuationOperation;

		private IMemento<TDTO> _state;
		private IStatefullObject<TDTO> _target;
		private TManager _manager;

		public virtual IRevertibleOperationResult Execute()
		{
			// Runs this operation first; any continuation runs after it.
			var memento = ExecuteOperation(_target, _state, _manager);
			var result = new RevertibleOperationResult(this, memento);

			var continuationResult = _continuationOperation?.Execute();
			if (continuationResult != null)
			{
				// When a continuation exists, its result is returned and this result is attached
				// at the end of its part result chain.
				var tail = continuationResult;
				while (tail.PartResult != null)
					tail = tail.PartResult;
				tail.PartResult = result;
				return continuationResult;
			}

			return result;
		}

		/// <summary>
		/// What the operation does to its target.
		/// </summary>
		public virtual OperationType OperationType => OperationType.Change;

		/// <summary>
		/// An operation does its work one way or the other; the other way waits for, or wraps, the
		/// one it does.
		/// </summary>
		protected virtual IMemento ExecuteOperation(IStatefullObject<TDTO> target, IMemento<TDTO> memento, TManager manager)
		{
			return ExecuteOperationAsync(target, memento, manager).GetAwaiter().GetResult();
		}

		protected virtual Task<IMemento> ExecuteOperationAsync(IStatefullObject<TDTO> target, IMemento<TDTO> memento, TManager manager)
		{
			return Task.FromResult(ExecuteOperation(target, memento, manager));
		}

		public IRevertibleOperation<TDTO, TManager> SetTarget(IStatefullObject<TDTO> target)
		{
			_target = target;
			return this;
		}

		public IRevertibleOperation<TDTO, TManager> SetState(IMemento<TDTO> state)
		{
			_state = state;
			return this;
		}

		public IRevertibleOperation SetTarget(IStatefullObject target)
		{
			// The untyped setters reject targets and states of another DTO type with an
			// ArgumentException.
			if (target is not IStatefullObject<TDTO> stateFullObject)
				throw new ArgumentException(nameof(target));
			_target = stateFullObject;
			return this;
		}

		public IRevertibleOperation SetState(IMemento state)
		{
			if (state is not IMemento<TDTO> memento)
				throw new ArgumentException(nameof(state));
			_state = memento;
			return this;
		}

		/// <summary>
		/// Appends to the end of the chain, so A.ContinueWith(B) followed by A.ContinueWith(C)
		/// executes A, B, C.
		/// </summary>
		public IRevertibleOperation ContinueWith(IRevertibleOperation operation)
		{
			if (_continuationOperation != null)
			{
				_continuationOperation.ContinueWith(operation);
			}
			else
			{
				_continuationOperation = operation;
			}
			return this;
		}

		public IRevertibleOperation<TDTO, TManager> SetManager(TManager manager)
		{
			_manager = manager;
			return this;
		}

		public IStatefullObject GetTarget()
		{
			return _target;
		}
	}
}
