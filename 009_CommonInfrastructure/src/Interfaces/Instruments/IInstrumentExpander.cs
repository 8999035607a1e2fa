using System.Threading.Tasks;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Interfaces.Instruments
{
    /// <summary>
    /// Expands a tool's panel.
    /// </summary>
    public interface IInstrumentExpander
    {
        /// <summary>
        /// Expands the panel of the filter's tool; false when there is no such tool.
        /// </summary>
        Task<bool> TryExpandAsync(FilterType filterType);
    }
}
