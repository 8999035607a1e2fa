using Common.Infrastructure.Enums;

namespace Common.Core.Interfaces
{
    /// <summary>
    /// The document history of mask drawing.
    /// </summary>
    public interface IBrushHistoryManager
    {
        /// <summary>
        /// Adds a history step for the mask as the given tool left it.
        /// </summary>
        void AddOperation(MaskingType maskingType);
    }
}
