namespace Common.Core.Interfaces
{
    /// <summary>
    /// A queued operation whose waiters can be released without it running.
    /// </summary>
    public interface ICancelableOperation
    {
        /// <summary>
        /// Completes the operation's task as cancelled.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Completes the operation's task with the default result.
        /// </summary>
        void Abort();
    }
}
