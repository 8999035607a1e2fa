// Stand-in for the C++ standard library types that the catalogue wrapper's Module1 passes around
// (strings, vectors, trees, shared and unique pointers). The store stand-in lays them out itself,
// in the plain shapes of those containers; the native layouts are not reproduced. Types that
// Module1 only passes on or hands back hold nothing.
using System.Runtime.InteropServices;

namespace std
{
    // Control block of a shared pointer: the last owner's release destroys the object, the last
    // weak reference then deletes the block.
    internal unsafe struct _Ref_count_base
    {
        public delegate*<_Ref_count_base*, void> _Destroy;
        public delegate*<_Ref_count_base*, void> _Delete_this;
        public int _Uses;
        public int _Weaks;
    }

    // The shape every shared pointer below has: the object and its control block.
    internal unsafe struct _Ptr_base { public void* _Ptr; public _Ref_count_base* _Rep; }

    internal struct _Container_base0 { }
    internal struct _Exact_args_t { }

    // Narrow and wide strings: a heap buffer ending in a zero, its length and its capacity.
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    internal unsafe struct ci { public sbyte* _Ptr; public ulong _Mysize; public ulong _Myres; }
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    public unsafe struct cj { public char* _Ptr; public ulong _Mysize; public ulong _Myres; }
    // A C string argument (const char*&).
    internal unsafe struct cv { public sbyte* _Ptr; }

    // A column and its value, the 72-byte record of a write or a clause list.
    internal struct ik { public ci _Name; public dbcore.TVariant _Value; }
    // vector<ik>, its iterators, allocators and the guard that tidies it when a reserve fails.
    internal unsafe struct ff { public ik* _Myfirst; public ik* _Mylast; public ik* _Myend; }
    internal unsafe struct pu { public ik* _Ptr; }
    internal unsafe struct tl { public ik* _Ptr; }
    internal unsafe struct uk { public ff* _Target; }
    internal struct hk { }
    internal struct hl { }

    // Allocators of sync states (qk), of 16-byte elements (sj), of longs (sl), and their owners.
    internal struct qj { }
    internal struct qk { }
    internal struct sh { }
    internal struct sj { }
    internal struct sl { }

    // map<string, long>: its 72-byte node, value, iterator, comparer and allocators.
    internal unsafe struct tn { public tn* _Left; public tn* _Parent; public tn* _Right; public byte _Color; public byte _Isnil; public sy _Myval; }
    internal struct sy { public ci _First; public long _Second; }
    internal unsafe struct sz { public tn* _Ptr; }
    internal struct nj { }
    internal struct ta { }
    internal struct ui { }
    internal struct to { }
    internal struct tx { }
    internal struct uf { }

    // A tree of opaque values (xv, held by xd and wd) and a tree of longs (zc, held by xa and wf):
    // nodes, iterators and allocators. The node's value sits 32 bytes in, after the links.
    internal unsafe struct xu { public xu* _Left; public xu* _Parent; public xu* _Right; public byte _Color; public byte _Isnil; public we _Myval; }
    [StructLayout(LayoutKind.Sequential)]
    internal struct we { private long _value; }
    internal unsafe struct xv { public xu* _Myhead; public ulong _Mysize; }
    internal unsafe struct xb { public xu* _Ptr; }
    internal unsafe struct xc { public xu* _Ptr; }
    internal struct xd { public xv _Val; }
    internal struct wd { public xv _Val; }
    internal struct zf { }
    internal unsafe struct aal { public aal* _Left; public aal* _Parent; public aal* _Right; public byte _Color; public byte _Isnil; public long _Myval; }
    internal unsafe struct zc { public aal* _Myhead; public ulong _Mysize; }
    internal unsafe struct wz { public aal* _Ptr; }
    internal struct xa { public zc _Val; }
    internal struct wf { public zc _Val; }
    internal struct ze { }
    internal unsafe struct xf { public void* _Ptr; }
    internal struct xg { }

    // Shared pointers to the store's objects, and the bases that release them.
    internal unsafe struct oh { public dbcore.DBFilter* _Ptr; public _Ref_count_base* _Rep; }
    internal unsafe struct os { public void* _Ptr; public _Ref_count_base* _Rep; }
    internal unsafe struct ot { public dbcore.DBPath* _Ptr; public _Ref_count_base* _Rep; }
    internal unsafe struct ou { public dbcore.DBRefFolder* _Ptr; public _Ref_count_base* _Rep; }
    internal unsafe struct pn { public dbcore.DBImage* _Ptr; public _Ref_count_base* _Rep; }
    internal unsafe struct pv { public void* _Ptr; public _Ref_count_base* _Rep; }
    internal unsafe struct px { public dbcore.DBImgHistoryState* _Ptr; public _Ref_count_base* _Rep; }
    internal unsafe struct pz { public void* _Ptr; public _Ref_count_base* _Rep; }
    internal unsafe struct qd { public void* _Ptr; public _Ref_count_base* _Rep; }
    internal unsafe struct qf { public dbcore.DBResource* _Ptr; public _Ref_count_base* _Rep; }
    internal unsafe struct qg { public dbcore.DBPreview* _Ptr; public _Ref_count_base* _Rep; }
    internal unsafe struct vp { public void* _Ptr; public _Ref_count_base* _Rep; }
    internal unsafe struct vq { public void* _Ptr; public _Ref_count_base* _Rep; }
    internal unsafe struct wa { public void* _Ptr; public _Ref_count_base* _Rep; }
    internal unsafe struct qx { public dbcore.DBPreview* _Ptr; public _Ref_count_base* _Rep; }
    internal unsafe struct qw { public dbcore.DBResource* _Ptr; public _Ref_count_base* _Rep; }
    internal unsafe struct qu { public void* _Ptr; public _Ref_count_base* _Rep; }
    internal unsafe struct qp { public dbcore.DBImgHistoryState* _Ptr; public _Ref_count_base* _Rep; }
    internal unsafe struct xq { public void* _Ptr; public _Ref_count_base* _Rep; }
    internal unsafe struct abs { public void* _Ptr; public _Ref_count_base* _Rep; }
    internal unsafe struct xe { public void* _Ptr; public _Ref_count_base* _Rep; }

    // A long beside a shared path (tuple<long, shared_ptr<DBPath>>): the pointer comes first, as
    // the tuple's base (ow), which the destructors release.
    internal struct ow { public ot _Head; }
    internal struct vw { public ow _Rest; public long _Myfirst; }
    internal struct vx { public ow _Rest; public long _Myfirst; }
    internal struct vy { public ow _Rest; public long _Myfirst; }

    // The folders a folder tree holds: a vector of shared folder pointers.
    internal unsafe struct qm { public ou* _Myfirst; public ou* _Mylast; public ou* _Myend; }

    // Select results: a vector of (image, value) pairs.
    [StructLayout(LayoutKind.Sequential)]
    internal struct nw { private long _value; }
    internal struct wr { public pn _First; public nw _Second; }
    internal unsafe struct wq { public wr* _Myfirst; public wr* _Mylast; public wr* _Myend; }
    internal struct zb { }

    // Sole owners (unique_ptr) of one object or of an array (xm, wg, xo: the element count sits in
    // the 8 bytes before the array), and the bases whose destructors free them.
    internal unsafe struct pq { public dbcore.DBImgSelectQuery* _Ptr; }
    internal unsafe struct qa { public pv* _Ptr; }
    internal unsafe struct qr { public pv* _Ptr; }
    internal unsafe struct qi { public ou* _Ptr; }
    internal unsafe struct ql { public pz* _Ptr; }
    internal unsafe struct wn { public px* _Ptr; }
    internal unsafe struct wb { public px* _Ptr; }
    internal unsafe struct wt { public cj* _Ptr; }
    internal unsafe struct wx { public dbcore.DBPathSelectQuery* _Ptr; }
    internal unsafe struct xt { public dbcore.DBPathSelectQuery* _Ptr; }
    internal unsafe struct wp { public dbcore.DBEntitySelectQuery* _Ptr; }
    internal unsafe struct xr { public dbcore.DBEntitySelectQuery* _Ptr; }
    internal unsafe struct ww { public void* _Ptr; }
    internal unsafe struct xs { public void* _Ptr; }
    internal unsafe struct xk { public qf* _Ptr; }
    internal unsafe struct xl { public qd* _Ptr; }
    internal unsafe struct xm { public qg* _Ptr; }
    internal unsafe struct xn { public oh* _Ptr; }
    internal unsafe struct wg { public pn* _Ptr; }
    internal unsafe struct xo { public ot* _Ptr; }
    internal unsafe struct xp { public os* _Ptr; }
    internal unsafe struct wj { public void* _Ptr; }
    internal unsafe struct wu { public void* _Ptr; }
    internal unsafe struct xj { public void* _Ptr; }
    internal unsafe struct wl { public void* _Ptr; }
    internal unsafe struct wi { public void* _Ptr; }
    internal unsafe struct wh { public void* _Ptr; }
    internal unsafe struct wy { public void* _Ptr; }

    // Holders that take a raw pointer to a store object while a shared pointer is made.
    internal unsafe struct aac { public dbcore.DBPath* _Ptr; }
    internal unsafe struct aae { public dbcore.DBResource* _Ptr; }
    internal unsafe struct aag { public dbcore.DBPreview* _Ptr; }
    internal unsafe struct aai { public dbcore.DBImgHistoryState* _Ptr; }
    internal unsafe struct aak { public dbcore.DBImage* _Ptr; }

    // Only passed on or handed back by Module1.
    internal struct im { }
    internal struct lw { }
    internal struct pm { }
    internal struct sr { }
    internal struct tk { }
    internal struct ud { }
    internal struct wc { }
}
