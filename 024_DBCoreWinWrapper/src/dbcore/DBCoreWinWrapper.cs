/*
 * Gives managed code fixed-size value types that match native objects, together with the managed
 * contracts built on them. Each dbcore struct reserves its native byte count through the
 * StructLayout Size value and holds one 8-byte or 4-byte field, and these structs are handled
 * through pointers such as dbcore.DBImage*. The DBCoreWinWrapper interfaces pair managed
 * properties with methods that take or hand back those native pointers (GetDBImagePtr,
 * GetDBAttribPtr, GetImageHistoryState, GetTVariantValue), so a wrapper can be passed on to native
 * calls. The enums name columns, filters and results by ordinal, and AddNewImageArgs groups the
 * values for adding an image.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace dbcore {
    /// <summary>
    /// This struct is 152 bytes with one long field. As in the other structs here that hold a long,
    /// the field sets 8-byte alignment and the Size value alone sets the footprint, so sizeof and
    /// pointer arithmetic step by 152.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 152), NativeCppClass, UnsafeValueType]
    internal struct DBExivImgAttribSelectQuery
    {
        private long _data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 336), NativeCppClass, UnsafeValueType]
    public struct DBExivImgAttrib
    {
        private long _data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 208), UnsafeValueType, NativeCppClass]
    internal struct DBPathSelectQuery
    {
        private long _data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 64), NativeCppClass, UnsafeValueType]
    public struct DBPath
    {
        private long _data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 72), UnsafeValueType, NativeCppClass]
    public struct DBRefFolder
    {
        private long _data;
    }

    /// <summary>
    /// Must stay public: IDBUserImgAttribWrapper is public and its GetDBAttribPtr takes a pointer
    /// to this type, so making it internal would give that signature inconsistent accessibility and
    /// fail to compile.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 32), NativeCppClass]
    public struct DBAttributeBase
    {
        private long _data;
    }

    /// <summary>
    /// Public for the same reason: the public GetDBImagePtr in IDBImageWrapper takes a DBImage
    /// pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 200), NativeCppClass, UnsafeValueType]
    public struct DBImage
    {
        private long _data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 112), UnsafeValueType, NativeCppClass]
    public struct DBResource
    {
        private long _data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 168), NativeCppClass, UnsafeValueType]
    internal struct DBColumn
    {
        private long _data;
    }

    /// <summary>
    /// Only 4 bytes: the single int fills the declared size, so unlike its neighbours this type is
    /// 4-byte aligned.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass]
    internal struct AppInfo
    {
        private int _appVersion;
    }

    [StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass]
    internal struct DBEntity
    {
        private long _data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 152), UnsafeValueType, NativeCppClass]
    internal struct DBEntitySelectQuery
    {
        private long _data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 64), UnsafeValueType, NativeCppClass]
    public struct DBException
    {
        private long _data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 32), NativeCppClass]
    internal struct DBInvalidVerExp
    {
        private long _data;
    }

    /// <summary>
    /// Size 8 matches the one long field, so the whole native object is a single 8-byte slot.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
    internal struct DBCore
    {
        private long _data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 152), UnsafeValueType, NativeCppClass]
    public struct DBPreview
    {
        private long _data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 152), UnsafeValueType, NativeCppClass]
    public struct DBSmartFilter
    {
        private long _data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 456), NativeCppClass, UnsafeValueType]
    public struct DBImgSelectQuery
    {
        private long _data;
    }

    /// <summary>
    /// Public because IDBImageStateWrapper.GetImageHistoryState, which is public, takes a pointer
    /// to it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 288), NativeCppClass, UnsafeValueType]
    public struct DBImgHistoryState
    {
        private long _data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 56), UnsafeValueType, NativeCppClass]
    public struct DBReactor
    {
        private long _data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 96), UnsafeValueType, NativeCppClass]
    internal struct DBCache
    {
        private long _data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 72), NativeCppClass]
    public struct DBRefFolderNode
    {
        private long _data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 72), NativeCppClass, UnsafeValueType]
    internal struct DBFilterAttrib
    {
        private long _data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 64), NativeCppClass, UnsafeValueType]
    public struct DBFilter
    {
        private long _data;
    }

    /// <summary>
    /// Has the same 168-byte footprint as DBColumn, but the two remain distinct types, so a pointer
    /// to one does not convert to the other without a cast.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 168), UnsafeValueType, NativeCppClass]
    internal struct ColumnDesc
    {
        private long _data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 72), UnsafeValueType, NativeCppClass]
    public struct DBEntityFavoriteAlias
    {
        private long _data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 152), NativeCppClass, UnsafeValueType]
    internal struct DBEntityFavoriteAliasSelectQuery
    {
        private long _data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 72), NativeCppClass, UnsafeValueType]
    internal struct DBRefFolderAttrib
    {
        private long _data;
    }
}

namespace DBCoreWinWrapper {
    /// <summary>
    /// Groups file, size, dimension, date, index and sync fields into one value. As a struct it is
    /// copied on assignment and when passed as a parameter, and default(AddNewImageArgs) leaves the
    /// strings null and the numeric fields 0, so callers set every field they depend on.
    /// </summary>
    public struct AddNewImageArgs
    {
        public long FileSize;
        public string FileName;
        public DBRefFolderWrapper ParentFolder;
        public DBPathWrapper PathModel;
        public int Width;
        public int Height;
        public long UnixImportDate;
        public long CreationDate;
        public int ImportIndex;
        public string DocumentImageFileName;
        public DBExivImgAttribWrapper ExivAttributes;
        public string CloudId;
        public long UpdatedAt;
        public long DeletedAt;
        public int SyncStatus;
    }


    /// <summary>
    /// No member has an explicit value, so UserAttributes is 0, ExivAttributes is 1 and DBImage is
    /// 2. The same holds for every enum below: inserting or reordering members changes the numbers
    /// that any stored or exchanged value refers to.
    /// </summary>
    public enum ClauseAttributesEnum
    {
        UserAttributes,
        ExivAttributes,
        DBImage,
    }

    /// <summary>
    /// Values run in declaration order from Root = 0 to the last member at 14; for example, Trash
    /// is 2 and Search is 12.
    /// </summary>
    public enum DefaultSmartFiltersEnum
    {
        Root,
        AllPhotos,
        Trash,
        Picked,
        Rejected,
        RecentAdded,
        RecentEdits,
        Rated,
        Unflagged,
        OpenedImages,
        OnThisDay,
        LostEdits,
        Search,
        Tutorial,
        LuminarMobile,
    }

    /// <summary>
    /// Pairs a typed value with the column it belongs to. GetTVariantValue receives its destination
    /// as a raw pointer, which the garbage collector does not track, so the caller keeps that
    /// memory valid for the duration of the call.
    /// </summary>
    public interface IAttributeValue<ItemType>
    {
        UserAttributeColumnNameEnum ColumnName { get; }
        unsafe dbcore.TVariant* GetTVariantValue(dbcore.TVariant* dest);
        ItemType Value { get; set; }
    }

    /// <summary>
    /// Has the same state fields as IDBImageStateWrapper except Id and the native accessor, and
    /// adds ResourcesIds as a mutable list of strings.
    /// </summary>
    public interface IDBImageStateData
    {
        String Guid { get; set; }
        String Name { get; set; }
        String Data { get; set; }
        String Hash { get; set; }
        bool IsOriginal { get; set; }
        String CropInfo { get; set; }
        String StateVersion { get; set; }
        long ImageOrientation { get; set; }
        List<String> ResourcesIds { get; set; }
        string CloudId { get; set; }
        long UpdatedAt { get; set; }
        long DeletedAt { get; set; }
        int SyncStatus { get; set; }
    }

    public interface IDBImageStateWrapper
    {
        long Id { get; set; }
        String Name { get; set; }
        String Guid { get; set; }
        String Data { get; set; }
        String CropInfo { get; set; }
        String StateVersion { get; set; }
        long ImageOrientation { get; set; }
        String Hash { get; set; }
        bool IsOriginal { get; set; }
        String CloudId { get; set; }
        long UpdatedAt { get; set; }
        long DeletedAt { get; set; }
        int SyncStatus { get; set; }
        /// <summary>
        /// Passing the pointer by ref lets the implementation overwrite the caller's pointer
        /// variable itself, not only the memory it points to.
        /// </summary>
        unsafe void GetImageHistoryState(ref dbcore.DBImgHistoryState* dest);
    }

    public interface IDBImageWrapper
    {
        string Guid { get; set; }
        string FileName { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        long FileSize { get; set; }
        int ImportIndex { get; set; }
        long ImportDate { get; set; }
        long ModificationDate { get; set; }
        long CreationDate { get; set; }
        IDBUserImgAttribWrapper UserAttributes { get; set; }
        DBExivImgAttribWrapper ExivAttributes { get; set; }
        long Id { get; set; }
        long PathId { get; set; }
        string CloudId { get; set; }
        long UpdatedAt { get; set; }
        long DeletedAt { get; set; }
        int SyncStatus { get; set; }
        /// <summary>
        /// The ref pointer parameter, as in IDBImageStateWrapper, allows the implementation to
        /// replace the caller's pointer value.
        /// </summary>
        unsafe void GetDBImagePtr(ref dbcore.DBImage* dest);
    }

    /// <summary>
    /// ImageId is get-only while every other attribute is settable, so the image link cannot be
    /// reassigned through this interface.
    /// </summary>
    public interface IDBUserImgAttribWrapper
    {
        public bool Trash { get; set; }
        public int Marker { get; set; }
        public int Color { get; set; }
        public int Rating { get; set; }
        public long EditDate { get; set; }
        public long TrashedDate { get; set; }
        public bool Opened { get; set; }
        public bool IsLost { get; set; }
        public int TutorialId { get; set; }
        public int SmartSearchIndexed { get; set; }
        public int VirtualCopyIndex { get; set; }
        public bool IsVirtualCopy { get; set; }
        public bool MarkedToDelete { get; set; }
        public long VirtualCopyDate { get; set; }
        public long ImageId { get; }
        public string OriginalPath { get; set; }
        DBClauseWrapper GetClause(UserAttributeColumnNameEnum columnName);
        DBClauseWrapper SelectMin(UserAttributeColumnNameEnum columnNameEnum);
        DBClauseWrapper SelectMax(UserAttributeColumnNameEnum columnNameEnum);
        unsafe void GetDBAttribPtr(ref dbcore.DBAttributeBase* dest);
    }

    /// <summary>
    /// Parent is nullable and settable, so a node with no parent holds null there. Children,
    /// ExistingFolderIds and Images have getters only, although ExistingFolderIds returns a List
    /// that callers can still modify.
    /// </summary>
    public interface IFolderTreeNode
    {
        public IFolderTreeNode? Parent { get; set; }
        public String Name { get; }
        public OSPath RelativePath { get; }
        public DirectoryInfo Directory { get; }
        public IEnumerable<IFolderTreeNode> Children { get; }
        public List<long> ExistingFolderIds { get; }
        public DBRefFolderWrapper RefFolder { get; set; }
        public DBPathWrapper Path { get; set; }
        public IEnumerable<ImageMetadata> Images { get; }
        public bool IsInitialized { get; set; }
    }

    public delegate void MigrationProgressDelegate(float progress);

    public struct MigrationResult
    {
        public int PhotosCount;
        public int CollectionsCount;
    }

    /// <summary>
    /// FavoriteAliasesTable is 0, DBRefFoldersTable is 1 and DBFilterTable is 2.
    /// </summary>
    public enum NormalizeTableType
    {
        FavoriteAliasesTable,
        DBRefFoldersTable,
        DBFilterTable,
    }

    /// <summary>
    /// The 26 members are numbered 0 to 25 in order; for example, CameraMaker is 17, DateTime is 22
    /// and Rating is 25.
    /// </summary>
    public enum ExivAttributeColumnNameEnum
    {
        IsoSpeed,
        ShutterSpeed,
        Number,
        FocalLength,
        FocalLength35mm,
        EV,
        MinFocalLength,
        MaxFocalLength,
        MinShutter,
        MaxShutter,
        Aperture,
        FocusDistance,
        BitsPerSample,
        WhiteBalance,
        WiteBalanceIndex,
        LightSource,
        MeteringMode,
        CameraMaker,
        CameraName,
        CameraModel,
        LensMaker,
        LensPrettyName,
        DateTime,
        DateTimeTimeZoneOffsetMinutes,
        ExivVersion,
        Rating,
    }

    /// <summary>
    /// OK is 0 and FAILED is 1. NEED_HIGHER_APP_VER comes after UNKNOWN, so it is 5 while UNKNOWN
    /// is 4.
    /// </summary>
    public enum OpenResultEnum
    {
        OK,
        FAILED,
        NEED_MERGE_MINOR,
        NEED_MERGE_MAJOR,
        UNKNOWN,
        NEED_HIGHER_APP_VER,
    }

    /// <summary>
    /// Success is 0, UnsupportedVersion is 1 and Cancelled is 2.
    /// </summary>
    public enum ReadGraphResult
    {
        Success,
        UnsupportedVersion,
        Cancelled
    }

    /// <summary>
    /// Numbering follows this list, not the property order of IDBUserImgAttribWrapper: Opened = 5
    /// comes before TrashedDate = 6 here, and VirtualCopyDate is 12.
    /// </summary>
    public enum UserAttributeColumnNameEnum
    {
        Trash,
        Marker,
        Color,
        Rating,
        EditDate,
        Opened,
        TrashedDate,
        Lost,
        Tutorial,
        SmartSearchIndexed,
        VirtualCopyNumber,
        IsVirtualCopy,
        VirtualCopyDate,
    }
}
