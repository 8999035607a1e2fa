/*
 * Looks up the stored instrument for a filter type and, if one exists, expands it asynchronously,
 * reporting whether anything was expanded.
 */
using System.Threading.Tasks;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Instruments;
using Luminar5.Core.Filters.Factories;

namespace Luminar5.Core.Filters
{
    /// <summary>
    /// Helper to expand the instruments' panel
    /// </summary>
    internal class InstrumentExpander : IInstrumentExpander
    {
        private readonly IInstrumentsStorage _instrumentsStorage;

        public InstrumentExpander(IInstrumentsStorage instrumentsStorage)
        {
            _instrumentsStorage = instrumentsStorage;
        }

        /// <inheritdoc cref="IInstrumentExpander.TryExpandAsync"/>
        public async Task<bool> TryExpandAsync(FilterType filterType)
        {
            var instrument = _instrumentsStorage.Get(filterType);
            if (instrument is not null)
            {
                // The cast requires every stored instrument to implement ICollapsible; one that
                // does not throws InvalidCastException here rather than returning false.
                await ((ICollapsible)instrument).ExpandAsync().FreeContext();
                return true;
            }

            // A missing instrument is not treated as an error; the caller just gets false.
            return false;
        }
    }
}
