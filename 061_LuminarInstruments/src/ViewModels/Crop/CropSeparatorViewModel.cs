/*
 * Filter-list item that adds no members to BaseFilterItem.
 */
using Luminar.Filters.Interfaces;
using Luminar.Filters.ViewModels.Base;

namespace Luminar.Instruments.ViewModels.Crop {
    public class CropSeparatorViewModel : BaseFilterItem {
    }
}
