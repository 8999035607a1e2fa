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
		new IMemento<T> SetState(IMemento<T> state);
	}
}
