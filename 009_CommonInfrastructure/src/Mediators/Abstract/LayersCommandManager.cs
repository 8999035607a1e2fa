using Common.Infrastructure.Mediators.Base;

namespace Common.Infrastructure.Mediators.Abstract
{
    /// <summary>
    /// The layer command hooks; implementations assign them through the protected setters.
    /// </summary>
    public abstract class LayersCommandManager
    {
        public abstract CommandMediator Add { get; protected set; }
        public abstract CommandMediator AddImage { get; protected set; }
        public abstract CommandMediator AddStamped { get; protected set; }
        public abstract CommandMediator MergeVisible { get; protected set; }
        public abstract CommandMediator MergeAll { get; protected set; }
    }
}
