using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Logics.Loggers
{
    /// <summary>
    /// Logs how long a navigation took, from the logger's creation or its last End to the panel
    /// being shown.
    /// </summary>
    public interface INavigationLogger
    {
        void End(NavigationToViewRightPanelEnum panel);
    }
}
