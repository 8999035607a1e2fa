using Common.Infrastructure.Enums;

namespace Luminar.Core.Interfaces.Tutorial
{
    /// <summary>
    /// Shows the tutorial's hints over the tools.
    /// </summary>
    public interface IHintExecutor
    {
        /// <summary>
        /// Told when a tool changes the image.
        /// </summary>
        void InstrumentChanged(FilterType filterType);

        /// <summary>
        /// Told when an export ends.
        /// </summary>
        void ExportFinished();
    }
}
