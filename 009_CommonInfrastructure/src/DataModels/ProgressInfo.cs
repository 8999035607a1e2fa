using System;

namespace Common.Infrastructure.DataModels
{
    /// <summary>
    /// The progress of one operation, as the progress indicator shows it: a message, a percent or
    /// an indeterminate bar, and whether the user may cancel it and whether it blocks the interface.
    /// </summary>
    public class ProgressInfo
    {
        private double _progressPercent;
        private bool _isCanceledByUser;

        public event Action<double> ProgressPercentChanged;

        public ProgressInfo(string message)
        {
            Message = message;
        }

        public string Message { get; set; }

        public bool BlockUI { get; set; }

        public bool IsIndeterminate { get; set; }

        public bool IsCancelPossible { get; set; }

        public bool IsProgressPercent { get; set; }

        public double ProgressPercent
        {
            get { return _progressPercent; }
            set
            {
                _progressPercent = value;
                ProgressPercentChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// Marks the operation as canceled by the user.
        /// </summary>
        public virtual void Cancel()
        {
            _isCanceledByUser = true;
        }

        public bool GetIsCanceledByUser()
        {
            return _isCanceledByUser;
        }
    }
}
