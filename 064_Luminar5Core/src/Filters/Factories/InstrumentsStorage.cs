/*
 * Holds instruments in insertion order and finds one by filter type; a lookup returns the earliest
 * added match, or null if none matches.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Enums;
using LuminarAI.Core.Filters.Interfaces;
using Luminar.DAM.Infrastructure.ViewModels.Instruments;

namespace Luminar5.Core.Filters.Factories
{
    internal class InstrumentsStorage : IInstrumentsStorage
    {
        public bool TryAdd(IInstrument instrument)
        {
            // Instruments sharing a filter type are all kept, so Get returns whichever was added
            // first.
            _instruments.Add(instrument);
            return true;
        }

        public IInstrument Get(FilterType filterType)
        {
            return _instruments.FirstOrDefault(x => x.FilterType == filterType);
        }

        private readonly List<IInstrument> _instruments = new List<IInstrument>();
    }
}
