/*
 * Orders filter views in the local masking list by their DTO's PlainIndex, highest first. Views
 * whose data yields no DTO compare as equal.
 */
using Common.Core.Interfaces.Filters;
using Luminar.Filters.Interfaces;
using Luminar.Filters.ViewModels;
using System.Collections.Generic;

namespace Luminar.RightPanel.Comparators
{
    public class LocalMaskingFilterComparer : IComparer<IFilterView>
    {
        public int Compare(IFilterView x, IFilterView y)
        {
            var xDTO = GetDTO(x);
            var yDTO = GetDTO(y);

            if (xDTO == null || yDTO == null)
                return 0;

            // The operands are swapped to sort in descending order. For example, x with index 3
            // and y with index 1 gives 1.CompareTo(3) = -1, so x sorts first.
            return yDTO.PlainIndex.CompareTo(xDTO.PlainIndex);
        }

        private static IFilterDTO GetDTO(IFilterView x)
        {
            var viewModel = x?.Data as BaseFilterViewModel;
            return viewModel?.GetModel()?.GetDTO();
        }
    }
}
