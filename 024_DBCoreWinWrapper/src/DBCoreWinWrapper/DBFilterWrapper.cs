using DBCoreWinWrapper.Catalog;

namespace DBCoreWinWrapper
{
    /// <summary>
    /// An album (collection) of the catalogue: its name, parent and place among its siblings.
    /// </summary>
    public class DBFilterWrapper
    {
        public DBFilterWrapper(FilterRow row)
        {
            Row = row;
        }

        public FilterRow Row { get; }

        public long Id => Row.Id;

        public string Name => Row.Name;

        public float Order => Row.Order;
    }
}
