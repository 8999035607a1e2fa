/*
 * Builds DTOs from models, and mementos either from a DTO or from a model with a new property
 * value.
 */
namespace Common.Core.Interfaces
{
	public interface IMementoFactory
	{
		T GetDTO<T, U>(U model);

		IMemento<T> GetMemento<T>(T dto);

		/// <summary>
		/// propertyName is filled in with the calling member's name when left out.
		/// </summary>
		IMemento<T> GetMemento<T, U>(U model, object newValue, [System.Runtime.CompilerServices.CallerMemberName]string propertyName = "");
	}
}
