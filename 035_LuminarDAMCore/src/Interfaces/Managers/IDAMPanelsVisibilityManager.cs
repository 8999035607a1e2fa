using Common.Infrastructure.Enums;

namespace Luminar.DAM.Core.Interfaces.Managers
{
    /// <summary>
    /// The panels shown in each view, and whether the search is open.
    /// </summary>
    public interface IDAMPanelsVisibilityManager
    {
        bool IsSearchVisible { get; }

        void OnNavigateToModule(NavigationToViewEnum view);
    }
}
