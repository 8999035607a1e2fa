/*
 * Wraps extra filter items for a bottom tab. The items are copied into an observable collection,
 * and the header key is translated once when the tab is built.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Common.Infrastructure.Extensions;
using Common.Localizer.Helpers;
using Common.MVVM;
using Luminar.Filters.Interfaces;

namespace Luminar.Filters.ViewModels
{
    public class ExtraFilterTabViewModel : ObservableItem
    {
        /// <summary>
        /// Additional filter items for the bottom tabs region
        /// </summary>
        public ObservableCollection<IFilterItem> Items { get; }

        public string Header { get; }

        public ExtraFilterTabViewModel(IEnumerable<IFilterItem> items, string tabHeader)
        {

            Items = items.ToObservableCollection();

            Header = tabHeader.Translate();
        }
    }
}
