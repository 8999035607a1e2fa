/*
 * Holds one image state record in plain mutable fields behind virtual properties for
 * IDBImageStateData, with no validation or conversion on get or set. Disposal follows the standard
 * pattern: the public Dispose runs the virtual overload with true, then suppresses finalization.
 */
namespace DBCoreWinWrapper
{
    using DBCore.Util;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    public class DBImageStateData : IDBImageStateData, IDisposable
    {
        private string _guid;
        private string _name;
        private string _data;
        private string _hash;
        private string _cropInfo;
        private string _stateVersion;
        private long _imageOrientation;
        private bool _isOriginal;
        /// <summary>
        /// The getter returns this same list instance, so changes a caller makes to it change this
        /// object; the field is null until assigned.
        /// </summary>
        private List<string> _resourcesIds;
        private string _cloudId;
        private long _updatedAt;
        private long _deletedAt;
        private int _syncStatus;
        #region State

        public DBImageStateData()
        {
        }

        private void pak()
        {
        }

        /// <summary>
        /// Every property is virtual so a subclass can override it; each base accessor only reads
        /// or writes its backing field.
        /// </summary>
        public virtual string Guid
        {
            get => _guid;
            set => _guid = value;
        }

        public virtual string Name
        {
            get => _name;
            set => _name = value;
        }

        public virtual string Data
        {
            get => _data;
            set => _data = value;
        }

        public virtual string Hash
        {
            get => _hash;
            set => _hash = value;
        }

        public virtual bool IsOriginal
        {
            // U1 marshals the bool as a single byte across interop instead of the default
            // four-byte Win32 BOOL.
            [return: MarshalAs(UnmanagedType.U1)]
            get => _isOriginal;
            [param: MarshalAs(UnmanagedType.U1)]
            set => _isOriginal = value;
        }

        public virtual string CropInfo
        {
            get => _cropInfo;
            set => _cropInfo = value;
        }

        public virtual string StateVersion
        {
            get => _stateVersion;
            set => _stateVersion = value;
        }

        public virtual long ImageOrientation
        {
            get => _imageOrientation;
            set => _imageOrientation = value;
        }

        public virtual List<string> ResourcesIds
        {
            get => _resourcesIds;
            set => _resourcesIds = value;
        }

        public virtual string CloudId
        {
            get => _cloudId;
            set => _cloudId = value;
        }

        public virtual long UpdatedAt
        {
            get => _updatedAt;
            set => _updatedAt = value;
        }

        public virtual long DeletedAt
        {
            get => _deletedAt;
            set => _deletedAt = value;
        }

        public virtual int SyncStatus
        {
            get => _syncStatus;
            set => _syncStatus = value;
        }

        #endregion
        #region Dispose

        /// <summary>
        /// Subclasses override this to release their resources; true means the call came from
        /// Dispose() rather than a finalizer.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime not to run a finalizer for this object, since disposal has already
            // run.
            GC.SuppressFinalize(this);
            // Keeps this object reachable until both calls above have finished.
            GC.KeepAlive(this);
        }

        #endregion
    }
}
