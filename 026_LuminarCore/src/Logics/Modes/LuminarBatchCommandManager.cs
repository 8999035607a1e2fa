/*
 * Supplies the show and close batch commands, each a CommandMediator created on first read and
 * then kept; a subclass can supply its own through the protected setter.
 */
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.Base;

namespace Luminar.Core.Logics.Modes
{
    public class LuminarBatchCommandManager : BatchCommandManager
    {
        private CommandMediator _show;
        private CommandMediator _close;

        public override CommandMediator ShowBatch
        {
            get => _show ?? (_show = new CommandMediator());
            protected set => _show = value;
        }

        public override CommandMediator CloseBatch
        {
            get => _close ?? (_close = new CommandMediator());
            protected set => _close = value;
        }
    }
}
