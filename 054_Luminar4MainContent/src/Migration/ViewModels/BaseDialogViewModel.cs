/*
 * Base for dialog view models whose result arrives later: ShowAsync hands out a task, and
 * CloseDialog completes it.
 */
using System.Threading.Tasks;
using Common.MVVM;

namespace Luminar4.MainContent.Migration.ViewModels
{
    public abstract class BaseDialogViewModel<T> : ObservableItem, IDialogView<T>
    {
        private TaskCompletionSource<T> _tcs;

        public virtual Task<T> ShowAsync()
        {
            _tcs = new TaskCompletionSource<T>();
            return _tcs.Task;
        }

        protected virtual void CloseDialog(T dialogResult)
        {
            // TrySetResult ignores any close after the first, and the null check ignores a close
            // made before ShowAsync.
            _tcs?.TrySetResult(dialogResult);
        }

    }
}
