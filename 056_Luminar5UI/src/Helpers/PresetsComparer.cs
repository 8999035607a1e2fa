/*
 * Orders individual preset view models by name, date or user order, using settings stored by
 * SetComparerSettings. In favorites mode, the date key is the add-to-favorites date and the
 * user-order key is FavoritesOrder; otherwise CreationDate and PresetOrder are used. A descending
 * direction negates the name and date results but never the user order.
 */
using Common.Infrastructure.Enums;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using System;
using System.Collections.Generic;
using StringComparer = Luminar.DAM.Core.Comparers.StringComparer;

namespace Luminar5.UI.Helpers
{
    public class PresetsComparer : IComparer<BaseTemplateViewModel>
    {
        private PresetSortTypeEnum _sortType;

        private PresetSortTypeEnum _direction;

        private bool _isFavorites;

        public int Compare(BaseTemplateViewModel x, BaseTemplateViewModel y)
        {
            var res = 0;
            // A null on either side yields 0, i.e. treated as equal.
            if ((x is not null) && (y is not null))
            {
                res = _sortType switch
                {
                    PresetSortTypeEnum.Name => StringComparer.CompareStings(x.Name, y.Name),
                    PresetSortTypeEnum.Date => _isFavorites
                        ? CompareByAddToFavoritesDate(x, y)
                        : CompareByCreationDate(x, y),
                    PresetSortTypeEnum.UserOrder => _isFavorites ? x.FavoritesOrder.CompareTo(y.FavoritesOrder) : x.PresetOrder.CompareTo(y.PresetOrder),
                    _ => 0,
                };
                // For example, with descending dates a newer preset whose raw result is positive
                // against an older one gets a negative result and sorts first.
                if (_direction == PresetSortTypeEnum.desc
                    && _sortType != PresetSortTypeEnum.UserOrder)
                {
                    res *= -1;
                }
            }

            return res;
        }

        public void SetComparerSettings(PresetSortTypeEnum sortType, PresetSortTypeEnum direction, bool isFavorites = false)
        {
            _sortType = sortType;
            _direction = direction;
            _isFavorites = isFavorites;
        }

        public int CompareByCreationDate(BaseTemplateViewModel x, BaseTemplateViewModel y)
        {
            return DateTime.Compare(x.CreationDate, y.CreationDate);
        }

        public int CompareByAddToFavoritesDate(BaseTemplateViewModel x, BaseTemplateViewModel y)
        {
            return DateTime.Compare(x.AddToFavoritesDate, y.AddToFavoritesDate);
        }
    }
}
