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

        /// <summary>
        /// A progress the user may cancel when a token source is given: cancelling it cancels the
        /// source.
        /// </summary>
        public BlockingProgressInfo(string message, bool isIndeterminate, System.Threading.CancellationTokenSource cancellationTokenSource) : base(message)
        {
            BlockUI = true;
            IsIndeterminate = isIndeterminate;
            IsProgressPercent = !isIndeterminate;
            _cancellationTokenSource = cancellationTokenSource;
            IsCancelPossible = cancellationTokenSource != null;
        }

        private readonly System.Threading.CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// The number of items the operation goes through; with none the progress is indeterminate.
        /// </summary>
        public int TotalItems { get; private set; }

        public void SetTotalItems(int count)
        {
            TotalItems = count;
            if (count <= 0)
            {
                IsIndeterminate = true;
                IsProgressPercent = false;
            }
        }

        public override void Cancel()
        {
            base.Cancel();
            _cancellationTokenSource?.Cancel();
        }
    }
}
