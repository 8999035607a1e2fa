/*
 * Tab group for popups; it adds no behaviour beyond TabGroupViewModel.
 */
using System.Collections.Generic;
using Prism.Commands;

namespace Luminar.Filters.ViewModels
{
    public class PopupTabGroupViewModel : TabGroupViewModel
    {
        public PopupTabGroupViewModel(List<TabViewModel> tabs) : base(tabs)
        {
        }
    }
}
