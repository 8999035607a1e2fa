using System;
using Prism.Commands;

namespace Common.Infrastructure.Mediators.Base
{
    /// <summary>
    /// A command hook shared between the menus, shortcuts and tool bars that raise it and the view
    /// model that handles it. The handler assigns ActionExecute and FunctionCanExecute; subclasses may
    /// override Execute and CanExecute instead.
    /// </summary>
    public class CommandMediator
    {
        public Action ActionExecute { get; set; }

        public Func<bool> FunctionCanExecute { get; set; }

        /// <summary>
        /// Runs the handler only when the command can execute; with no handler nothing happens.
        /// </summary>
        public virtual void Execute()
        {
            if (CanExecute())
            {
                ActionExecute?.Invoke();
            }
        }

        /// <summary>
        /// With no FunctionCanExecute assigned the command is always enabled.
        /// </summary>
        public virtual bool CanExecute()
        {
            return FunctionCanExecute?.Invoke() ?? true;
        }

        public DelegateCommand ToDelegateCommand()
        {
            return new DelegateCommand(Execute, CanExecute);
        }
    }
}
