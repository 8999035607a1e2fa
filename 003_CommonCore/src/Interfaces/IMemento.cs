namespace Common.Core.Interfaces
{
    /// <summary>
    /// Provides access to data and its type
    /// </summary>
    public interface IMemento
    {
        /// <summary>
        /// Returns copy of IStatefullObject data
        /// </summary>
        /// <typeparam name="T">Type of IStatefullObject data</typeparam>
        /// <returns>Data asked for</returns>
        T GetData<T>();
    }
}
