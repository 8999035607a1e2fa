/*
 * A dialog shown asynchronously, whose awaited task yields a result of type T.
 */
using System.Threading.Tasks;

namespace Luminar5.UI.Migration.ViewModels
{
    public interface IDialogView<T>
    {
        Task<T> ShowAsync();
    }
}
