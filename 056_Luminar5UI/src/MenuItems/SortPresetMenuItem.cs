/*
 * Pairs a display name with the preset sort type it selects.
 */
using Common.Infrastructure.Enums;

namespace Luminar5.UI.MenuItems;

public class SortPresetMenuItem
{
    public string Name { get; set; }

    public PresetSortTypeEnum PresetSortType { get; set; }
}
