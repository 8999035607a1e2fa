/*
 * Orders template collection view models by name, date or user order. The mode is set beforehand
 * with SetComparerSettings; until then the enum defaults apply. For the Date key, the favorites
 * flag chooses the add-to-favorites date instead of the creation date. A descending direction
 * flips the sign for name and date only, so user order by FavoritesOrder always stays ascending.
 */
using Common.Infrastructure.Enums;
using Luminar5.Core.Templates.Models;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;
using System;
using System.Collections.Generic;
using StringComparer = Luminar.DAM.Core.Comparers.StringComparer;

namespace Luminar5.UI.Helpers
{
    public class PresetCollectionComparer : IComparer<ITemplateCollectionViewModel>
    {
        private PresetSortTypeEnum _sortType;

        private PresetSortTypeEnum _direction;

        private bool _isFavorite;

        public int Compare(ITemplateCollectionViewModel x, ITemplateCollectionViewModel y)
        {
            var res = 0;
            // If either argument is null the result is 0, so a null compares equal to anything.
            if (x != null && y != null)
            {
                res = _sortType switch
                {
                    PresetSortTypeEnum.Name => StringComparer.CompareStings(x.TemplateCollectionModel.Name, y.TemplateCollectionModel.Name),
                    PresetSortTypeEnum.Date => _isFavorite
                        ? CompareByAddToFavoritesDate(x, y)
                        : CompareByCreationDate(x, y),
                    PresetSortTypeEnum.UserOrder => x.TemplateCollectionModel.FavoritesOrder.CompareTo(y.TemplateCollectionModel.FavoritesOrder),
                    _ => 0,
                };
                // For example, sorting by name descending turns a negative result for "A" against
                // "B" into a positive one, which puts "B" first.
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
            _isFavorite = isFavorites;
        }

        public int CompareByCreationDate(ITemplateCollectionViewModel x, ITemplateCollectionViewModel y)
        {
            return DateTime.Compare(x.TemplateCollectionModel.CreationDate, y.TemplateCollectionModel.CreationDate);
        }

        public int CompareByAddToFavoritesDate(ITemplateCollectionViewModel x, ITemplateCollectionViewModel y)
        {
            return DateTime.Compare(x.TemplateCollectionModel.AddToFavoritesDate, y.TemplateCollectionModel.AddToFavoritesDate);
        }
    }
}
