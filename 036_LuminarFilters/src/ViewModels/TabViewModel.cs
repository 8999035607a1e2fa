using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Common.Infrastructure.Extensions;
using Common.Localizer.Helpers;
using Luminar.Filters.Interfaces;
using Luminar.Filters.ViewModels.Base;

namespace Luminar.Filters.ViewModels
{
    /// <summary>
    /// One tab holding its own list of items, with an optional icon.
    /// </summary>
    public class TabViewModel : BaseFilterItem
    {
        /// <summary>
        /// Gets or sets the value indicating that item should automatically show by default, when something shown in popup
        /// </summary>
        public bool IsSelectedByDefault { get; set; }

        /// <summary>
        /// Gets or sets the value indicating that icon should be displayed
        /// </summary>
        public bool UseIcon { get; set; }

        public string Caption { get; }

        public string Color { get; }

        public string TabIcon { get; }

        public ObservableCollection<IFilterItem> Items { get; }

        public TabViewModel(string caption, string color, string iconName, IEnumerable<IFilterItem> items, bool isSelectedByDefault)
        {
            Caption = caption.Translate();
            Color = color;
            UseIcon = iconName != null;
            // The icon is a "Resources/<name>.png" path inside this assembly; with a null icon
            // name both UseIcon and TabIcon are off.
            TabIcon = iconName != null ? Assembly.GetExecutingAssembly().GetName().Name.GetResourcePath("Resources", iconName + ".png") : null;
            Items = new ObservableCollection<IFilterItem>(items);
            IsSelectedByDefault = isSelectedByDefault;
        }
    }
}
