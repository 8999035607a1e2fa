/*
 * Holds one immutable record made of an OSPath, a cloud id, two long values and an integer status,
 * each set once by the constructor and exposed through read-only properties.
 */
namespace DBCoreWinWrapper
{
    public class Resource : System.IDisposable
    {
        private DBCoreWinWrapper.OSPath _path;

        private string _cloudId;

        private long _updatedAt;

        private long _deletedAt;

        private int _syncStatus;

        public DBCoreWinWrapper.OSPath Path
        {
            get
            {
                return _path;
            }
        }

        public string CloudId
        {
            get
            {
                return _cloudId;
            }
        }

        public long UpdatedAt
        {
            get
            {
                return _updatedAt;
            }
        }

        public long DeletedAt
        {
            get
            {
                return _deletedAt;
            }
        }

        public int SyncStatus
        {
            get
            {
                return _syncStatus;
            }
        }

        /// <summary>
        /// No argument is validated, so a null path or cloudId is stored and returned as given.
        /// </summary>
        public Resource(DBCoreWinWrapper.OSPath path, string cloudId, long updatedAt, long deletedAt, int syncStatus)
        {
            _path = path;
            _cloudId = cloudId;
            _updatedAt = updatedAt;
            _deletedAt = deletedAt;
            _syncStatus = syncStatus;
        }

        /// <summary>
        /// Derived classes can override this to release their own resources; the flag is marshaled
        /// as a one-byte value.
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            // SuppressFinalize stops a finalizer from running again after explicit disposal, and
            // KeepAlive keeps this object reachable until Dispose(true) has returned.
            System.GC.SuppressFinalize((object)this);
            System.GC.KeepAlive((object)this);
        }
    }
}
