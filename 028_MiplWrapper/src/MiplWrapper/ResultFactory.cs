namespace MiplWrapper
{
    /// <summary>
    /// Makes empty Result instances.
    /// </summary>
    public class ResultFactory : IResultFactory
    {
        public IResult<T> CreateResult<T>()
        {
            return new Result<T>();
        }
    }
}
