/*
 * Controls the catalog panel, either toggling its visibility or forcing it shown.
 */
namespace Luminar.DAM.Core.Interfaces
{
    public interface ILeftPanelToggleService
    {
        void ToggleCatalogPanel();
        void ShowCatalogPanel();
    }
}
