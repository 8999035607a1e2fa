namespace MiplWrapper
{
    /// <summary>
    /// Makes the empty results that the reader and the image converter fill in.
    /// </summary>
    public interface IResultFactory
    {
        IResult<T> CreateResult<T>();
    }
}
