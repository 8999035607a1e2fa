/*
 * Holds which view the left panel shows and raises CurrentModeChanged only when that view actually
 * changes. SetSettingsView applies the view stored in the settings.
 */
using System;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Models;
using Luminar.DAM.Core.Settings;

namespace Luminar.DAM.Core.Navigation;

public class LeftPanelNavigationModel : ILeftPanelNavigationModel
{
    public event Action<NavigationToViewLeftPanelEnum>? CurrentModeChanged;


    private NavigationToViewLeftPanelEnum _currentView;


    public void SetSettingsView()
    {
        SetView(SettingsProvider.DAMSettings.SelectedLeftPanelView);
    }

    public bool IsCurrentMode(NavigationToViewLeftPanelEnum view)
    {
        return _currentView == view;
    }

    public void SetView(NavigationToViewLeftPanelEnum view)
    {
        // Setting the current view again is ignored, so listeners are not notified twice.
        if (_currentView == view)
        {
            return;
        }

        _currentView = view;
        CurrentModeChanged?.Invoke(view);
    }
}
