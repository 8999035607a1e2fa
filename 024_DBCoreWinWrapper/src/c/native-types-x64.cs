/*
 * Declares fixed-size value types that match the memory footprint of C runtime, C++ standard
 * library, Win32 and COM structures on x64, so managed code can hold, copy and pass them by
 * pointer without naming their contents. Each type sets its total byte count through the
 * StructLayout Size value and declares one named field, which fixes the type's alignment but not
 * its size; the remaining bytes have no managed name. NativeCppClass marks a type as unmanaged,
 * and UnsafeValueType flags it for the runtime's buffer-overrun checks. Nested explicit-layout
 * types place their field at offset 0, which gives them union semantics.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Size 8 is exactly the one long field, so here the declared field covers the whole type and sets
/// its 8-byte alignment.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
internal unsafe struct _iobuf {
    private long _ptr;
};

[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
internal unsafe struct __std_ulong_and_error {
    private int _code;
};

[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
internal unsafe struct __std_fs_remove_result {
    private int _error;
};

/// <summary>
/// Size 8 with a 4-byte int field: on Windows x64 a C long stays 32 bits, so two 4-byte values fit
/// in 8 bytes and the struct is only 4-byte aligned.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
internal struct _ldiv_t {
    private int _quot;
};

/// <summary>
/// Size 16 against one 8-byte field reserves a second 8-byte slot after it, and the long field
/// makes the type 8-byte aligned.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16), UnsafeValueType, NativeCppClass]
internal struct _lldiv_t {
    private long _quot;
};

[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
internal struct AnonymousNativeStruct {
    private long _Ptr;
};

[StructLayout(LayoutKind.Sequential, Size = 24), UnsafeValueType, NativeCppClass]
internal struct type_info {
    private long _Do_raw_name;
};

[StructLayout(LayoutKind.Sequential, Size = 16), UnsafeValueType, NativeCppClass]
internal unsafe struct __std_type_info_data {
    private long _UndecoratedName;
};

[StructLayout(LayoutKind.Sequential, Size = 48), UnsafeValueType, NativeCppClass]
internal unsafe struct stat {
    private long _this;
};

[StructLayout(LayoutKind.Sequential, Size = 32), UnsafeValueType, NativeCppClass]
internal unsafe struct __std_fs_stats {
    private long _this;
};

[StructLayout(LayoutKind.Sequential, Size = 48), UnsafeValueType, NativeCppClass]
internal unsafe struct _stat64i32 {
    private long _fd;
};

[StructLayout(LayoutKind.Sequential, Size = 152), NativeCppClass]
internal struct lconv {
    private long _decimal_point;
};

/// <summary>
/// Size 16 is an 8-byte seconds field followed by a 4-byte Windows C long, which totals 12 bytes
/// and is padded to 16 so that arrays keep the 8-byte alignment of tv_sec.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16), UnsafeValueType, NativeCppClass]
internal unsafe struct timespec {
    private long _tv_sec;
};

[StructLayout(LayoutKind.Sequential, Size = 16), UnsafeValueType, NativeCppClass]
internal unsafe struct _timespec64 {
    private long _tv_sec;
};

[StructLayout(LayoutKind.Sequential, Size = 48), NativeCppClass]
internal struct tagMSG {
    private long _hwnd;
};

/// <summary>
/// Size 24 is an 8-byte leading slot for the type tag plus 16 bytes for the value union.
/// OuterUnion, OuterUnionB and OuterUnionC are separate nested types with identical layouts, so
/// they do not convert into one another even though their bytes match.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass]
internal struct tagPROPVARIANT {
    private long _vt;

    /// <summary>
    /// Explicit layout with its field at offset 0 makes this a union, and Size 24 matches the
    /// footprint of InnerStruct, its largest shape.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 24), UnsafeValueType, NativeCppClass]
    internal struct OuterUnion {
        [FieldOffset(0)] private long _value;

        /// <summary>
        /// Sequential layout puts the 8-byte _vt slot at offset 0, and the 16 bytes after it match
        /// ValueUnion's Size, for 24 bytes in total.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass]
        internal struct InnerStruct {
            private long _vt;

            [StructLayout(LayoutKind.Explicit, Size = 16), NativeCppClass]
            internal struct ValueUnion {
                [FieldOffset(0)] private long _value;
            };
        };
    };

    [StructLayout(LayoutKind.Explicit, Size = 24), UnsafeValueType, NativeCppClass]
    internal struct OuterUnionB {
        [FieldOffset(0)] private long _value;

        [StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass]
        internal struct InnerStructB {
            private long _vt;

            [StructLayout(LayoutKind.Explicit, Size = 16), NativeCppClass]
            internal struct ValueUnionB {
                [FieldOffset(0)] private long _value;
            };
        };
    };

    [StructLayout(LayoutKind.Explicit, Size = 24), UnsafeValueType, NativeCppClass]
    internal struct OuterUnionC {
        [FieldOffset(0)] private long _value;

        [StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass]
        internal struct InnerStructC {
            private long _vt;

            [StructLayout(LayoutKind.Explicit, Size = 16), NativeCppClass]
            internal struct ValueUnionC {
                [FieldOffset(0)] private long _value;
            };
        };
    };
};

/// <summary>
/// 16 bytes is four 4-byte ints, and only the first edge is named.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass, UnsafeValueType]
internal struct tagRECT {
    private int _left;
};

/// <summary>
/// The 56 bytes are eleven 4-byte LONG fields (44), four 1-byte characters and five BYTE fields,
/// which gives 53, padded to 56 for 4-byte alignment.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 56), NativeCppClass, UnsafeValueType]
internal struct tagTEXTMETRICA {
    private int _tmHeight;
};

/// <summary>
/// The four character fields are 2-byte WCHARs here, so 44 + 8 + 5 = 57, padded to 60; that is why
/// this type is 4 bytes larger than the A form.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 60), NativeCppClass, UnsafeValueType]
internal struct tagTEXTMETRICW {
    private int _tmHeight;
};

/// <summary>
/// Uses the same 24-byte layout as tagPROPVARIANT, except that each value union also nests a
/// RecordStruct.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass]
internal struct tagVARIANT {
    private long _vt;

    [StructLayout(LayoutKind.Explicit, Size = 24), NativeCppClass, UnsafeValueType]
    internal struct OuterUnion {
        [FieldOffset(0)] private long _value;

        [StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass]
        internal struct InnerStruct {
            private long _vt;

            [StructLayout(LayoutKind.Explicit, Size = 16), NativeCppClass]
            internal struct ValueUnion {
                [FieldOffset(0)] private long _value;

                /// <summary>
                /// Size 16 equals the enclosing ValueUnion, so this member spans the whole union:
                /// an 8-byte _pvRecord slot plus another 8 bytes.
                /// </summary>
                [StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass]
                internal struct RecordStruct {
                    private long _pvRecord;
                };
            };
        };
    };

    [StructLayout(LayoutKind.Explicit, Size = 24), UnsafeValueType, NativeCppClass]
    internal struct OuterUnionB {
        [FieldOffset(0)] private long _value;

        [StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass]
        internal struct InnerStructB {
            private long _vt;

            [StructLayout(LayoutKind.Explicit, Size = 16), NativeCppClass]
            internal struct ValueUnionB {
                [FieldOffset(0)] private long _value;

                [StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass]
                internal struct RecordStructB {
                    private long _pvRecord;
                };
            };
        };
    };

    [StructLayout(LayoutKind.Explicit, Size = 24), NativeCppClass, UnsafeValueType]
    internal struct OuterUnionC {
        [FieldOffset(0)] private long _value;

        [StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass]
        internal struct InnerStructC {
            private long _vt;

            [StructLayout(LayoutKind.Explicit, Size = 16), NativeCppClass]
            internal struct ValueUnionC {
                [FieldOffset(0)] private long _value;

                [StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass]
                internal struct RecordStructC {
                    private long _pvRecord;
                };
            };
        };
    };
};

/// <summary>
/// From here on the structs declare int fields, so sequential layout aligns them to 4 bytes. Sizes
/// 36, 20 and 28 are multiples of 4 but not of 8, which fits that alignment.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 36), UnsafeValueType, NativeCppClass]
internal struct _s__CatchableType {
    private int _Flags;
};

[StructLayout(LayoutKind.Sequential, Size = 36), UnsafeValueType, NativeCppClass]
internal unsafe struct _s__RTTIBaseClassDescriptor {
    private int _TypeDescriptor;
};

[StructLayout(LayoutKind.Sequential, Size = 20), NativeCppClass]
internal struct _s__RTTIClassHierarchyDescriptor {
    private int _signature;
};

[StructLayout(LayoutKind.Sequential, Size = 36), NativeCppClass]
internal struct _s__RTTICompleteObjectLocator2 {
    private int _signature;
};

/// <summary>
/// The 4-byte _ReparseTag comes first, followed by the 16-byte ReparseUnion, for 24 bytes. The
/// union's int at offset 0 keeps it 4-byte aligned.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass]
internal unsafe struct __std_fs_reparse_data_buffer {
    private int _ReparseTag;

    [StructLayout(LayoutKind.Explicit, Size = 16), UnsafeValueType, NativeCppClass]
    internal unsafe struct ReparseUnion {
        [FieldOffset(0)] private int _Reserved;
    };
};

[StructLayout(LayoutKind.Sequential, Size = 28), NativeCppClass]
internal struct _s__ThrowInfo {
    private int _attributes;
};

/// <summary>
/// 36 bytes is nine 4-byte ints, the fields of the C tm structure, and only the seconds field is
/// named.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 36), UnsafeValueType, NativeCppClass]
internal unsafe struct tm {
    private int _tm_sec;
};

namespace c {
    /// <summary>
    /// One 8-byte field fills Size 8. The type is declared inside namespace c rather than at global
    /// scope, so references must name it c.LanguageSupport.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
    internal struct LanguageSupport {
        private long _win_isalpha;
    };
}
