using System.Threading.Tasks;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Interfaces.Managers
{
    /// <summary>
    /// Moves the editor between its modules and tells which one is shown.
    /// </summary>
    public interface INavigationManager
    {
        NavigationToViewEnum GetCurrentModule();

        bool IsCurrentModule(NavigationToViewEnum module);

        Task NavigateToModuleAsync(NavigationToViewEnum module);

        Task NavigateToPreviousModuleAsync();

        Task ExitBrushModeAsync();

        bool IsBrushMode();

        bool IsInToolsMode();

        bool IsInExtendedToolsMode();

        bool IsCurrentModuleGenerative();

        void UnLockByLicense();
    }
}
