/*
 * Contract for a view model whose ShowAsync task completes with the dialog's result.
 */
using System.Threading.Tasks;

namespace Luminar4.MainContent.Migration.ViewModels
{
    public interface IDialogView<T>
    {
        Task<T> ShowAsync();
    }
}
