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
        /// The user chose a layer (the tutorial's layer step).
        /// </summary>
        void UserSelectLayer();
    }
}
