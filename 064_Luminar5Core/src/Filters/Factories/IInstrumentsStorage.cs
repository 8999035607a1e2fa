/*
 * Registry of instruments: TryAdd reports whether one was stored, and Get looks one up by filter
 * type.
 */
using Common.Infrastructure.Enums;
using Luminar.DAM.Infrastructure.ViewModels.Instruments;

namespace Luminar5.Core.Filters.Factories;

public interface IInstrumentsStorage
{
	bool TryAdd(IInstrument instrument);

	IInstrument Get(FilterType filterType);
}
