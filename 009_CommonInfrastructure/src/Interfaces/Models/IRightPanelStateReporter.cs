using System;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Interfaces.Models
{
    /// <summary>
    /// Tells which view the right panel shows.
    /// </summary>
    public interface IRightPanelStateReporter
    {
        event Action<IView> CurrentViewChanged;

        bool IsCurrentMode(NavigationToViewRightPanelEnum mode);
    }
}
