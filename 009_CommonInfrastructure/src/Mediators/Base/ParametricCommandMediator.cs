using System;
using Prism.Commands;

namespace Common.Infrastructure.Mediators.Base
{
    /// <summary>
    /// A command hook that carries a parameter of type T to its handler.
    /// </summary>
    public class ParametricCommandMediator<T>
    {
        public Action<T> ActionExecute { get; set; }

        public Func<T, bool> FunctionCanExecute { get; set; }

        public virtual void Execute(T parameter)
        {
            if (CanExecute(parameter))
            {
                ActionExecute?.Invoke(parameter);
            }
        }

        public virtual bool CanExecute(T parameter)
        {
            return FunctionCanExecute?.Invoke(parameter) ?? true;
        }

        /// <summary>
        /// Whether the command is available at all, asked before a value is chosen, as a menu item
        /// that is ticked or cleared does.
        /// </summary>
        public bool CanExecute()
        {
            return CanExecute(default);
        }

        /// <summary>
        /// A parameterless command that always passes the given value, for shortcuts and menu items.
        /// </summary>
        /// <summary>
        /// A command that hands its parameter on.
        /// </summary>
        public DelegateCommand<T> ToDelegateCommand()
        {
            return new DelegateCommand<T>(Execute, CanExecute);
        }

        public DelegateCommand ToDelegateCommand(T parameter)
        {
            return new DelegateCommand(() => Execute(parameter), () => CanExecute(parameter));
        }
    }
}
