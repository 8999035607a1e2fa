/*
 * Photo sort settings: which field to sort by and in which direction.
 */
using System.ComponentModel;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Infrastructure.DataModels;

public class SortSettingsDataModel
{
    private const SortTypeEnum DefaultSortType = SortTypeEnum.CaptureTime;

    public SortTypeEnum SortType { get; set; }

    public ListSortDirection SortDirection { get; set; }

    /// <summary>
    /// Leaves SortType at DeletionDate, the enum's zero value, and SortDirection at Ascending. The
    /// one-argument constructor picks CaptureTime instead.
    /// </summary>
    public SortSettingsDataModel()
    { }

    public SortSettingsDataModel(ListSortDirection sortDirection)
        : this(DefaultSortType, sortDirection)
    { }

    public SortSettingsDataModel(
        SortTypeEnum sortType,
        ListSortDirection sortDirection)
    {
        SortType = sortType;
        SortDirection = sortDirection;
    }
}
