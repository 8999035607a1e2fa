namespace MiplWrapper
{
    /// <summary>
    /// Holds one value set after construction.
    /// </summary>
    public class Result<T> : IResult<T>
    {
        private T _data;

        public IResult<T> SetResult(T data)
        {
            _data = data;
            return this;
        }

        public T GetData()
        {
            return _data;
        }
    }
}
