/*
 * Enables quick compare on the settings bar for every view except Layers, Export and ResetAll,
 * writing the result into the passed state object.
 */
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Models;

namespace Luminar5.UI.Models.Modes;

public class SettingsBarStateManager : ISettingsButtonsStateManager
{
    public void SetState(NavigationToViewEnum view, SettingsButtonsState settingsButtonsState, bool isPhotoshopPlugin)
    {
        // In onboarding mode nothing is written, so IsEnabledQuickCompare keeps whatever value it
        // had.
        if (!settingsButtonsState.IsOnboardingMode)
        {
            settingsButtonsState.IsEnabledQuickCompare = true;
            if (view is NavigationToViewEnum.Layers or NavigationToViewEnum.Export or NavigationToViewEnum.ResetAll)
            {
                settingsButtonsState.IsEnabledQuickCompare = false;
            }
        }
    }
}
