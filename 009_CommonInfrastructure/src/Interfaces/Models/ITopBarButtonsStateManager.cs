using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Interfaces.Models
{
    /// <summary>
    /// Sets the top bar's button flags for the screen being entered.
    /// </summary>
    public interface ITopBarButtonsStateManager
    {
        void SetState(NavigationToViewEnum view, TopBarButtonsState topBarButtonsState, bool isPhotoshopPlugin);
    }
}
