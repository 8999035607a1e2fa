namespace MiplWrapper
{
    /// <summary>
    /// A value that may be missing: a result stays empty until SetResult is called.
    /// </summary>
    public interface IResult<T>
    {
        /// <summary>
        /// Stores the value and returns this result, so it can be returned inline.
        /// </summary>
        IResult<T> SetResult(T data);

        /// <summary>
        /// The stored value, or the default of T while the result is empty.
        /// </summary>
        T GetData();
    }
}
