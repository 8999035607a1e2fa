using System;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Interfaces.Models
{
    /// <summary>
    /// Which view the left panel shows (the catalogue or the tools), told on each change.
    /// </summary>
    public interface ILeftPanelNavigationModel
    {
        event Action<NavigationToViewLeftPanelEnum> CurrentModeChanged;

        /// <summary>
        /// Shows the view kept in the settings.
        /// </summary>
        void SetSettingsView();

        bool IsCurrentMode(NavigationToViewLeftPanelEnum view);

        void SetView(NavigationToViewLeftPanelEnum view);
    }
}
