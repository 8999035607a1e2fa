using System.Threading.Tasks;

namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// A panel view that is told when it is navigated to and from.
    /// </summary>
    public interface IView
    {
        object DataContext { get; }

        Task OnNavigateToAsync();

        void OnNavigateFrom();
    }
}
