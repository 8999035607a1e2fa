using Common.Infrastructure.Enums;

namespace Common.Settings
{
    /// <summary>
    /// How a presets collection is sorted: the order and its direction.
    /// </summary>
    public class PresetsSortSettings
    {
        public PresetSortTypeEnum SortType { get; set; }

        public PresetSortTypeEnum OrderType { get; set; }
    }
}
