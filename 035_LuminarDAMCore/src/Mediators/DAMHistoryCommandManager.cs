using Common.Infrastructure.Mediators.Base;

namespace Luminar.DAM.Core.Mediators
{
    /// <summary>
    /// The catalogue's undo and redo commands, raised by the shortcuts and the generative panel.
    /// </summary>
    public class DAMHistoryCommandManager
    {
        public CommandMediator Undo { get; } = new CommandMediator();
        public CommandMediator Redo { get; } = new CommandMediator();
    }
}
