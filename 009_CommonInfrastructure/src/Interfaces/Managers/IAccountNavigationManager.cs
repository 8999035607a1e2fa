using System.Threading.Tasks;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Interfaces.Managers
{
    /// <summary>
    /// Moves between the account screens and tells whether one is shown.
    /// </summary>
    public interface IAccountNavigationManager
    {
        bool IsAccountMode();

        Task NavigateToAccountViewAsync(NavigationToAccountViewEnum view);
    }
}
