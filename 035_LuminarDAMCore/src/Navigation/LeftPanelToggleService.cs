/*
 * Switches the left panel between the tools and catalog views and writes each choice to the
 * settings, so the navigation model's SetSettingsView can restore it later.
 */
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Models;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Settings;

namespace Luminar.DAM.Core.Navigation;

public class LeftPanelToggleService : ILeftPanelToggleService
{
    private readonly ILeftPanelNavigationModel _leftPanelNavigationModel;


    public LeftPanelToggleService(ILeftPanelNavigationModel leftPanelNavigationModel)
    {
        _leftPanelNavigationModel = leftPanelNavigationModel;
    }

    public void ToggleCatalogPanel()
    {
        // Any current view other than tools, including catalog, switches to tools; only tools
        // switches back to catalog.
        var view = _leftPanelNavigationModel.IsCurrentMode(NavigationToViewLeftPanelEnum.Tools)
            ? NavigationToViewLeftPanelEnum.Catalog
            : NavigationToViewLeftPanelEnum.Tools;
        SetView(view);
    }

    public void ShowCatalogPanel()
    {
        SetView(NavigationToViewLeftPanelEnum.Catalog);
    }


    private void SetView(NavigationToViewLeftPanelEnum view)
    {
        _leftPanelNavigationModel.SetView(view);
        // The setting is written even when the model ignores an unchanged view.
        SettingsProvider.DAMSettings.SelectedLeftPanelView = view;
    }
}
