using Common.Infrastructure.ImageProcessing.Layers;
using Luminar.Filters.Tabs.Content.Interfaces;

namespace Luminar.Filters.Tabs.Buttons
{
    /// <summary>
    /// The button that selects one tab content of a tabbed panel.
    /// </summary>
    public interface ITabButton<out TContent> where TContent : ITabContent
    {
        string TabButtonName { get; }

        bool IsChecked { get; set; }

        TContent GetTab();

        void Click();

        void SetHighlight();

        void SetCurrentLayer(LayerInfo layerInfo);
    }
}
