using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Interfaces.Models
{
    /// <summary>
    /// Told by the edit panel's tabs when one is reached, changed or loaded.
    /// </summary>
    public interface IToolsFiltersTabStateReporter
    {
        void RaiseTabChanged();

        void RaiseTabNavigated(ButtonType type);

        void RaiseEditsTabLoaded();
    }
}
