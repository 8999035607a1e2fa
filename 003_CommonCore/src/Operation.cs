namespace Common.Core
{
    /// <summary>
    /// Base class for operations.
    /// </summary>
    public abstract class Operation<T>
    {
        /// <summary>
        /// Operation execution method.
        /// </summary>
        public abstract void Execute(T operationManager);
    }
}
