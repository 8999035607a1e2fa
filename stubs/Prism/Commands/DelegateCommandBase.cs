// Stand-in for Prism.Commands (not served by any registry here): the base of the delegate commands.
// CanExecuteChanged is raised on the synchronization context the command was made on, and again
// whenever an observed property of the command's owner changes.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

        public event EventHandler CanExecuteChanged;

        protected abstract void Execute(object parameter);

        protected abstract bool CanExecute(object parameter);

        void ICommand.Execute(object parameter) => Execute(parameter);

        bool ICommand.CanExecute(object parameter) => CanExecute(parameter);

        public void RaiseCanExecuteChanged() => OnCanExecuteChanged();

        protected virtual void OnCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler == null)
            {
                return;
            }

            if (_synchronizationContext != null && _synchronizationContext != SynchronizationContext.Current)
            {
                _synchronizationContext.Post(_ => handler(this, EventArgs.Empty), null);
            }
            else
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected void ObservesPropertyInternal<T>(Expression<Func<T>> propertyExpression)
        {
            // Each member of the chain (owner.A.B) whose owner notifies raises CanExecuteChanged on change.
            var member = propertyExpression.Body as MemberExpression;
            while (member != null)
            {
                var owner = Expression.Lambda(member.Expression ?? Expression.Constant(null)).Compile().DynamicInvoke();
                var name = member.Member.Name;
                if (owner is INotifyPropertyChanged notifier)
                {
                    notifier.PropertyChanged += (_, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                        {
                            RaiseCanExecuteChanged();
                        }
                    };
                }

                member = member.Expression as MemberExpression;
            }
        }
    }
}
