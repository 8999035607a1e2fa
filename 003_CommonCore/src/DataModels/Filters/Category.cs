using System.Collections.ObjectModel;

namespace Common.Core.DataModels.Filters
{
    /// <summary>
    /// A named group of filters panel entries, hidden when none of its entries is shown.
    /// </summary>
    public class Category
    {
        public string Name { get; set; }

        public bool IsVisible { get; set; } = true;

        public ObservableCollection<AdjustmentLayer> AdjustmentLayers { get; set; }
    }
}
