namespace Common.Infrastructure.DataModels.Export.Models
{
    /// <summary>
    /// Moves an export's progress on as its images are written: the percent of the total done.
    /// </summary>
    public class ExportProgressReporter
    {
        private readonly ProgressInfo _progressInfo;
        private readonly object _lock = new object();
        private int _totalCount;
        private int _doneCount;

        public ExportProgressReporter(ProgressInfo progressInfo)
        {
            _progressInfo = progressInfo;
        }

        public void SetTotalCount(int count)
        {
            lock (_lock)
            {
                _totalCount = count;
                _doneCount = 0;
            }
        }

        /// <summary>
        /// Adds the images done; the percent never goes past 100.
        /// </summary>
        public void ReportProgress(int count)
        {
            double percent;
            lock (_lock)
            {
                _doneCount += count;
                if (_totalCount <= 0)
                {
                    return;
                }

                percent = System.Math.Min(100d, 100d * _doneCount / _totalCount);
            }

            if (_progressInfo != null)
            {
                _progressInfo.ProgressPercent = percent;
            }
        }
    }
}
