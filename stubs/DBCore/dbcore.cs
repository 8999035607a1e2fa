// Stand-in for the native catalogue store's own types that the wrapper's Module1 names and no
// file holds: the variant a column value travels in, the clause and token of a select, the sync
// state, the folder tree and the volume query. Laid out by the stand-in, not by the store.
using System.Runtime.InteropServices;

namespace dbcore
{
    /// <summary>
    /// A column value: a whole number, a real number or a text, with the tag saying which.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 40)]
    public struct TVariant
    {
        public Kind _Type;
        public _VAL _Val;

        public enum Kind : long
        {
            Empty,
            Integer,
            Real,
            Text,
        }

        [StructLayout(LayoutKind.Explicit, Size = 32)]
        public struct _VAL
        {
            [FieldOffset(0)] public long _Integer;
            [FieldOffset(0)] public double _Real;
            [FieldOffset(0)] public std.cj _Text;
        }
    }

    /// <summary>
    /// One condition of a select: a column, the comparison and the value compared with.
    /// </summary>
    internal struct DBClause
    {
        public std.ci _Column;
        public long _Operator;
        public TVariant _Value;
    }

    /// <summary>
    /// A token of a select's condition: a clause, or a text such as a joining word or a bracket.
    /// </summary>
    internal struct token_node
    {
        public Kind _Kind;
        public std.ci _Text;
        public DBClause _Clause;

        public enum Kind : long
        {
            Empty,
            Clause,
            Text,
        }
    }

    /// <summary>
    /// The cloud sync state the store keeps for an entity, in the order of the catalogue's
    /// CloudSyncStatus (Luminar.DAM.Core.DataModels), whose values the wrappers pass as int.
    /// </summary>
    internal enum DBCloudSyncStatus
    {
        None,
        PendingCreate,
        PendingUpdate,
        Synced,
        SyncError,
    }

    /// <summary>
    /// The reference folders of a catalogue, each held through a shared pointer.
    /// </summary>
    internal struct DBRefFolderTree
    {
        public std.qm _Folders;
    }

    internal struct DBVolumeSelectQuery
    {
    }

    namespace details
    {
        /// <summary>
        /// The column/value records of one write, kept in a vector.
        /// </summary>
        internal struct lh
        {
            public std.ff _Records;
        }
    }
}

// The tags that pick the placement form of operator new.
namespace r { internal struct __clr_placement_new_t { } }
namespace x { internal struct __clr_placement_new_t { } }
namespace o { internal struct __clr_placement_new_t { } }
namespace w { internal struct __clr_placement_new_t { } }
