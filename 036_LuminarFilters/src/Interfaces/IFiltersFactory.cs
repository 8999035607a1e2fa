using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.ImageProcessing.Layers.Edits;

namespace Luminar.Filters.Interfaces
{
    /// <summary>
    /// Makes the tools' views for the right panel, one kept view for each tool.
    /// </summary>
    public interface IFiltersFactory
    {
        /// <summary>
        /// A new view of the filter, never a kept one.
        /// </summary>
        IFilterView CreateView(IFilterDTO filter, bool isCopy = false);

        /// <summary>
        /// The kept view of the filter's tool, made on first call; null for a tool that has no
        /// view.
        /// </summary>
        IFilterView GetOrCreateView(IFilterDTO filter, bool isCopy = false);

        IFilterView GetOrCreateView(FilterType filterType, bool isCopy = false);

        /// <summary>
        /// The view of a past edit, for the edits tab; null when the edit's tool is unknown.
        /// </summary>
        IEditFilterView CreateEdit(IEditModel editModel, LayerInfo? layerInfo);

        void ReplaceFilterView(IFilterView view);

        /// <summary>
        /// Forgets every kept view.
        /// </summary>
        void Reset();
    }
}
