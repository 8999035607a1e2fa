using Common.Infrastructure.Mediators.Base;

namespace Common.Infrastructure.Mediators.Abstract
{
    /// <summary>
    /// The batch processing command hooks; implementations assign them through the protected setters.
    /// </summary>
    public abstract class BatchCommandManager
    {
        public abstract CommandMediator ShowBatch { get; protected set; }
        public abstract CommandMediator CloseBatch { get; protected set; }
    }
}
