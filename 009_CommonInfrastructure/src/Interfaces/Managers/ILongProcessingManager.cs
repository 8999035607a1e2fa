using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Interfaces.Managers
{
    /// <summary>
    /// Told when a tool starts and ends a long processing (background removal and the like).
    /// </summary>
    public interface ILongProcessingManager
    {
        void SetProcessStatus(bool isInProgress, FilterType filterType);
    }
}
