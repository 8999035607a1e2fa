using System.Threading.Tasks;
using System.Threading.Tasks;
using Common.Infrastructure.Json;
using Common.Infrastructure.Models.LUTCollection;
using MiplWrapper;
using Common.Infrastructure.Utils;

namespace Common.Core.Interfaces
{
	/// <summary>
	/// SetState takes a memento and returns one, so the returned state is available to the caller.
	/// </summary>
	public interface IStatefullObject
	{
		IMemento SetState(IMemento state);
	}

	public interface IStatefullObject<T>: IStatefullObject
	{
		/// <summary>
		/// Hides the untyped SetState with new. Which one runs depends on the static type used.
		/// </summary>
		new IMemento<T> SetState(IMemento<T> state) => SetStateAsync(state).GetAwaiter().GetResult();

		/// <summary>
		/// A target sets its state either way; the other way waits for, or wraps, the one it sets.
		/// </summary>
		Task<IMemento<T>> SetStateAsync(IMemento<T> state) => Task.FromResult(SetState(state));

		IMemento IStatefullObject.SetState(IMemento state) => SetState((IMemento<T>)state);
	}
}
