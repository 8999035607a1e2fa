using System.Collections.Generic;
using Common.Infrastructure.ImageProcessing.Layers;

namespace Luminar.Filters.Interfaces
{
    /// <summary>
    /// One item of a filter's panel (a slider, button, header, tab group ...).
    /// </summary>
    public interface IFilterItem
    {
        bool IsRaw { get; }

        bool IsEnabled { get; set; }

        string GetParamName();

        bool GetIsVisible(LayerInfo layerInfo);

        void SetIsVisible(bool isVisible);

        List<IFilterItem> GetSubItems();

        void CheckVisibilityElements();
    }
}
