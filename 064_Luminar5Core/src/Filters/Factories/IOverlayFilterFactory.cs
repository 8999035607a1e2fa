/*
 * A filters factory extended for overlays. It builds an overlay filter model from a filter
 * transfer object, and a view model from a filter model.
 */
using Common.Core.Interfaces.Filters;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels;
using Luminar4.Filters.Models.Filters;

namespace Luminar5.Core.Filters.Factories;

public interface IOverlayFilterFactory : IFiltersFactory
{
    OverlayFilterModel CreateOverlayFilterModel(IFilterDTO filter);

    FilterViewModel CreateViewModel(FilterModel filterModel);
}
