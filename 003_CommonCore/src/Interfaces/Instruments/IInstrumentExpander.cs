using System.Threading.Tasks;
using Common.Infrastructure.Enums;

namespace Common.Core.Interfaces.Instruments
{
    /// <summary>
    /// Opens the panel of a tool.
    /// </summary>
    public interface IInstrumentExpander
    {
        /// <summary>
        /// False when no panel of the tool is there to open.
        /// </summary>
        Task<bool> TryExpandAsync(FilterType filterType);
    }
}
