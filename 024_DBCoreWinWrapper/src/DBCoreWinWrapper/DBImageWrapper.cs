using DBCoreWinWrapper.Catalog;

namespace DBCoreWinWrapper
{
    /// <summary>
    /// An image record of the catalogue. It holds its own copy of the store's row: setting a value
    /// changes this copy, and the catalogue keeps it when the copy is written back.
    /// </summary>
    public class DBImageWrapper : IDBImageWrapper
    {
        /// <summary>
        /// A record the catalogue does not hold, filled by its setters.
        /// </summary>
        public DBImageWrapper() : this(new ImageRow())
        {
        }

        public DBImageWrapper(ImageRow row)
        {
            Row = row;
        }

        /// <summary>
        /// The store's row that this record reads and writes, as the native record's pointer gives
        /// it to the store.
        /// </summary>
        public ImageRow Row { get; }

        public string Guid { get => Row.Guid; set => Row.Guid = value; }
        public string FileName { get => Row.FileName; set => Row.FileName = value; }
        public int Width { get => Row.Width; set => Row.Width = value; }
        public int Height { get => Row.Height; set => Row.Height = value; }
        public long FileSize { get => Row.FileSize; set => Row.FileSize = value; }
        public int ImportIndex { get => Row.ImportIndex; set => Row.ImportIndex = value; }
        public long ImportDate { get => Row.ImportDate; set => Row.ImportDate = value; }
        public long ModificationDate { get => Row.ModificationDate; set => Row.ModificationDate = value; }
        public long CreationDate { get => Row.CreationDate; set => Row.CreationDate = value; }

        public IDBUserImgAttribWrapper UserAttributes
        {
            get => new DBUserImgAttribWrapper(Row.User, Row.Id);
            set => Row.User = ((DBUserImgAttribWrapper)value).Row;
        }

        public DBExivImgAttribWrapper ExivAttributes { get => Row.Exiv; set => Row.Exiv = value; }
        public long Id { get => Row.Id; set => Row.Id = value; }
        public long PathId { get => Row.PathId; set => Row.PathId = value; }
        public string CloudId { get => Row.CloudId; set => Row.CloudId = value; }
        public long UpdatedAt { get => Row.UpdatedAt; set => Row.UpdatedAt = value; }
        public long DeletedAt { get => Row.DeletedAt; set => Row.DeletedAt = value; }
        public int SyncStatus { get => Row.SyncStatus; set => Row.SyncStatus = value; }

        /// <summary>
        /// The stand-in store keeps no native record, so no pointer is given.
        /// </summary>
        public unsafe void GetDBImagePtr(ref dbcore.DBImage* dest)
        {
            dest = null;
        }
    }
}
