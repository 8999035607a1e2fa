namespace Common.Core.Interfaces
{
	/// <summary>
	/// Provides access to data and its type
	/// </summary>
	/// <typeparam name="T">Type of IStatefullObject data</typeparam>
	public interface IMemento<T> : IMemento
	{
		/// <summary>
		/// Returns copy of IStatefullObject data
		/// </summary>
		/// <returns>IStatefullObject</returns>
		T GetData();

		/// <summary>
		/// Sets IStatefullObject obj.
		/// </summary>
		/// <param name="data">IStatefullObject data that should to set.</param>
		void SetData(T data);
	}
}
