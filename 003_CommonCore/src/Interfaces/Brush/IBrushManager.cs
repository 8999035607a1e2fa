using Common.Infrastructure.Enums;

namespace Common.Core.Interfaces.Brush
{
    /// <summary>
    /// Starts and ends drawing into the current mask.
    /// </summary>
    public interface IBrushManager
    {
        void BeginBrush();

        /// <summary>
        /// Ends drawing as the view navigated to needs it.
        /// </summary>
        void FinishBrush(NavigationToViewEnum destinationMode);
    }
}
