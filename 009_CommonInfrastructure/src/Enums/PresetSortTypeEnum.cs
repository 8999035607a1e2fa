namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// The sort entries of the presets panel's menus: the orders (custom or user order, recently
    /// added, by date, by preset or collection name), the directions (ascending, descending, and
    /// desc, which reverses a comparer's result) and the separator, a divider with no order.
    /// </summary>
    public enum PresetSortTypeEnum
    {
        None,
        CustomOrder,
        UserOrder,
        RecentlyAdded,
        Date,
        Name,
        PresetName,
        CollectionName,
        Separator,
        Ascending,
        Descending,
        desc
    }
}
