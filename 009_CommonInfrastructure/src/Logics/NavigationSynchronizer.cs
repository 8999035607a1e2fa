using Common.Infrastructure.Interfaces.Managers;

namespace Common.Infrastructure.Logics
{
    /// <summary>
    /// Keeps the views of the main window on one navigation.
    /// </summary>
    public class NavigationSynchronizer : INavigationSynchronizer
    {
    }
}
