using DBCoreWinWrapper.Catalog;

namespace DBCoreWinWrapper
{
    /// <summary>
    /// A resource file (a mask, a texture) that history states of the catalogue use.
    /// </summary>
    public class DBResourceWrapper
    {
        public DBResourceWrapper(ResourceRow row)
        {
            Row = row;
        }

        public ResourceRow Row { get; }

        public long Id => Row.Id;

        /// <summary>
        /// The file's path as the state stored it.
        /// </summary>
        public string Path => Row.Path;

        public string CloudId => Row.CloudId;

        public long UpdatedAt => Row.UpdatedAt;

        public long DeletedAt => Row.DeletedAt;

        public int SyncStatus => Row.SyncStatus;
    }
}
