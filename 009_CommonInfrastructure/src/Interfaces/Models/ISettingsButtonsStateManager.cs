using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Interfaces.Models
{
    /// <summary>
    /// Sets the image settings bar's button flags for the screen being entered.
    /// </summary>
    public interface ISettingsButtonsStateManager
    {
        void SetState(NavigationToViewEnum view, SettingsButtonsState settingsButtonsState, bool isPhotoshopPlugin);
    }
}
