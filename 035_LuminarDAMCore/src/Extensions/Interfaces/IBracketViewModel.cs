/*
 * Groups bracket items into a named, sorted observable collection tied to a BracketModel, with two
 * ways to add an item that each report success as a bool.
 */
using Common.Infrastructure.Common.Collections;
using Luminar.DAM.Core.Models.Extensions;

namespace Luminar.DAM.Core.Extensions.Interfaces
{
    public interface IBracketViewModel
    {
        string BracketName { get; set; }
        SortedObservableCollection<IBracketExtensionItem> Images { get; set; }
		BracketModel Model { get; }

		bool Add(IBracketExtensionItem image);
		bool ManualAdd(IBracketExtensionItem image);
	}
}
