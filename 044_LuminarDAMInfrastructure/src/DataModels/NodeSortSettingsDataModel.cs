/*
 * Node sort settings: which order to sort by and in which direction.
 */
using System.ComponentModel;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Infrastructure.DataModels;

public class NodeSortSettingsDataModel
{
    private const NodeSortTypeEnum DefaultSortType = NodeSortTypeEnum.Name;

    public NodeSortTypeEnum SortType { get; set; }

    public ListSortDirection SortDirection { get; set; }

    /// <summary>
    /// Leaves SortType at CustomOrder, the enum's zero value, and SortDirection at Ascending. The
    /// one-argument constructor picks Name instead.
    /// </summary>
    public NodeSortSettingsDataModel()
    { }

    public NodeSortSettingsDataModel(ListSortDirection sortDirection)
        : this(DefaultSortType, sortDirection)
    { }

    public NodeSortSettingsDataModel(
        NodeSortTypeEnum sortType,
        ListSortDirection sortDirection)
    {
        SortType = sortType;
        SortDirection = sortDirection;
    }
}
