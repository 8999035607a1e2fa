using Common.Infrastructure.Mediators.Base;

namespace Common.Infrastructure.Mediators.Abstract
{
    /// <summary>
    /// The history command hooks; implementations assign them through the protected setters.
    /// </summary>
    public abstract class HistoryCommandManager
    {
        public abstract CommandMediator Undo { get; protected set; }
        public abstract CommandMediator Redo { get; protected set; }
        public abstract ParametricCommandMediator<string> HistoryStep { get; protected set; }
    }
}
