namespace Common.Infrastructure.DataModels.Abstract
{
    /// <summary>
    /// Reports how far a long operation, such as an import or an export, has come; each call adds
    /// the number of items just done.
    /// </summary>
    public abstract class ProgressReporter
    {
        public abstract void ReportProgress(int count);
    }
}
