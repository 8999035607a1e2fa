using DBCoreWinWrapper.Catalog;

namespace DBCoreWinWrapper
{
    /// <summary>
    /// A history state of an image kept in the catalogue, over its own copy of the store's row.
    /// </summary>
    public class DBImageStateWrapper : IDBImageStateWrapper
    {
        public DBImageStateWrapper(StateRow row)
        {
            Row = row;
        }

        public StateRow Row { get; }

        public long Id { get => Row.Id; set => Row.Id = value; }
        public string Name { get => Row.Name; set => Row.Name = value; }
        public string Guid { get => Row.Guid; set => Row.Guid = value; }
        public string Data { get => Row.Data; set => Row.Data = value; }
        public string CropInfo { get => Row.CropInfo; set => Row.CropInfo = value; }
        public string StateVersion { get => Row.StateVersion; set => Row.StateVersion = value; }
        public long ImageOrientation { get => Row.ImageOrientation; set => Row.ImageOrientation = value; }
        public string Hash { get => Row.Hash; set => Row.Hash = value; }
        public bool IsOriginal { get => Row.IsOriginal; set => Row.IsOriginal = value; }
        public string CloudId { get => Row.CloudId; set => Row.CloudId = value; }
        public long UpdatedAt { get => Row.UpdatedAt; set => Row.UpdatedAt = value; }
        public long DeletedAt { get => Row.DeletedAt; set => Row.DeletedAt = value; }
        public int SyncStatus { get => Row.SyncStatus; set => Row.SyncStatus = value; }

        /// <summary>
        /// The stand-in store keeps no native record, so no pointer is given.
        /// </summary>
        public unsafe void GetImageHistoryState(ref dbcore.DBImgHistoryState* dest)
        {
            dest = null;
        }
    }
}
