namespace Common.Infrastructure.DataModels
{
    /// <summary>
    /// A progress with a message only, that blocks the interface until it is hidden.
    /// </summary>
    public class BlockingProgressInfo : ProgressInfo
    {
        public BlockingProgressInfo(string message) : base(message)
        {
            BlockUI = true;
            IsIndeterminate = true;
        }
    }
}
