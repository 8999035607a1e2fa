/*
 * Keeps the sort order for one kind of node list: a new order is saved to the settings store and
 * cached, and reads come from the cache, then from the saved settings for this sort type, then an
 * ascending default.
 */
using System.ComponentModel;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.DataModels;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Core.Models.Filtering.NodeFilters;

public class NodeFilter
{
    private readonly IDAMSettings _settings;
    private readonly SortSettingType _sortSettingType;
    private NodeSortSettingsDataModel _sortSettings;

    public NodeFilter(IDAMSettings settings, SortSettingType type)
    {
        _settings = settings;
        _sortSettingType = type;
    }

    public virtual void SetSortSettings(NodeSortSettingsDataModel sortSettings)
    {
        _settings.SaveNodeSortSettings(_sortSettingType, sortSettings);

        // The cached copy carries only the sort type and direction taken from the argument.
        _sortSettings = new NodeSortSettingsDataModel(sortSettings.SortType, sortSettings.SortDirection);
    }

    public NodeSortSettingsDataModel GetSortSettings()
    {
        // The first read fills the cache, and later reads skip the settings lookup until
        // SetSortSettings replaces the cached value.
        return _sortSettings ??=
            _settings.FolderNodesSortSettings.Original.TryGetValue(_sortSettingType, out var value) ? value : GetDefaultSortSettingsDataModel();
    }

    protected NodeSortSettingsDataModel GetDefaultSortSettingsDataModel()
    {
        return new NodeSortSettingsDataModel(ListSortDirection.Ascending);
    }
}
