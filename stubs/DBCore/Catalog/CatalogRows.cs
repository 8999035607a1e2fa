// Stand-in for the rows of the native catalogue store: what the store keeps for an image, its
// user attributes, a folder path, a reference folder, an album or smart filter, a history state, a
// resource and a preview. Plain fields, so the store writes them to its file as they are. Linked
// into 024_DBCoreWinWrapper beside the store (DBCoreWrapper).
using System.Collections.Generic;

namespace DBCoreWinWrapper.Catalog
{
    public class ImageRow
    {
        public long Id;
        public string Guid;
        public string FileName;
        public int Width;
        public int Height;
        public long FileSize;
        public int ImportIndex;
        public long ImportDate;
        public long ModificationDate;
        public long CreationDate;
        public long PathId;
        public string CloudId;
        public long UpdatedAt;
        public long DeletedAt;
        public int SyncStatus;
        public string DocumentImageFileName;
        public UserAttributesRow User = new UserAttributesRow();
        public DBExivImgAttribWrapper Exiv;
        public long CurrentStateId;
        public List<long> StateIds = new List<long>();
        /// <summary>
        /// The image a virtual copy was made from; 0 for an original.
        /// </summary>
        public long SourceImageId;
    }

    public class UserAttributesRow
    {
        public bool Trash;
        public int Marker;
        public int Color;
        public int Rating;
        public long EditDate;
        public long TrashedDate;
        public bool Opened;
        public bool IsLost;
        public int TutorialId;
        public int SmartSearchIndexed;
        public int VirtualCopyIndex;
        public bool IsVirtualCopy;
        public bool MarkedToDelete;
        public long VirtualCopyDate;
        public string OriginalPath;
    }

    public class PathRow
    {
        public long Id;
        public string Path;
        public long RefFolderId;
    }

    public class RefFolderRow
    {
        public long Id;
        public long PathId;
        public float Order;
    }

    /// <summary>
    /// An album (a kept list of images) or a smart filter (a kept query), with its place among its
    /// siblings.
    /// </summary>
    public class FilterRow
    {
        public long Id;
        public string Name;
        public long ParentId;
        public float Order;
        public bool IsSmart;
        public string Identifier;
        public List<long> ImageIds = new List<long>();
    }

    public class StateRow
    {
        public long Id;
        public string Guid;
        public string Name;
        public string Data;
        public string Hash;
        public bool IsOriginal;
        public string CropInfo;
        public string StateVersion;
        public long ImageOrientation;
        public string CloudId;
        public long UpdatedAt;
        public long DeletedAt;
        public int SyncStatus;
        public List<long> ResourceIds = new List<long>();
    }

    public class ResourceRow
    {
        public long Id;
        public string Path;
        public string CloudId;
        public long UpdatedAt;
        public long DeletedAt;
        public int SyncStatus;
    }

    /// <summary>
    /// Everything a catalogue file holds.
    /// </summary>
    public class CatalogTables
    {
        public int MajorVersion;
        public long NextId = 1;
        public List<ImageRow> Images = new List<ImageRow>();
        public List<PathRow> Paths = new List<PathRow>();
        public List<RefFolderRow> RefFolders = new List<RefFolderRow>();
        public List<FilterRow> Filters = new List<FilterRow>();
        public List<StateRow> States = new List<StateRow>();
        public List<ResourceRow> Resources = new List<ResourceRow>();
        public Dictionary<string, bool> Previews = new Dictionary<string, bool>();
        public Dictionary<string, long> LastSyncAt = new Dictionary<string, long>();
    }
}
