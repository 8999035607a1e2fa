// Stand-in for the native catalogue store's entry points and the C++ library functions that the
// wrapper's Module1 calls and no file holds: memory, strings, column/value records, the tokens of
// a select, select results, folder trees, and shared and sole owners of the store's objects. It
// keeps what is written in native memory and gives it back; it is not the store. Linked into
// 024_DBCoreWinWrapper, whose internal Module1 it completes.
using System;
using System.Runtime.InteropServices;
using System.Threading;
using DBCore.Util;

internal unsafe partial class Module1
{
    #region Memory

    /// <summary>
    /// operator new. Module1 sends blocks under 4096 bytes here.
    /// </summary>
    internal static unsafe void* @new(ulong _Size)
    {
        return NativeMemory.Alloc((nuint)_Size);
    }

    /// <summary>
    /// Blocks of 4096 bytes and more, aligned to 32 bytes.
    /// </summary>
    internal static unsafe void* ign(ulong _Bytes)
    {
        return NativeMemory.AlignedAlloc((nuint)_Bytes, 32);
    }

    /// <summary>
    /// Sized operator delete, for the blocks that @new gives.
    /// </summary>
    internal static unsafe void delete(void* _Block, ulong _Size)
    {
        NativeMemory.Free(_Block);
    }

    /// <summary>
    /// A buffer by the same 4096-byte split as Module1's allocators; none for zero bytes.
    /// </summary>
    private static unsafe void* Allocate(ulong _Bytes)
    {
        return _Bytes == 0ul ? null : _Bytes >= 4096ul ? ign(_Bytes) : @new(_Bytes);
    }

    private static unsafe void Deallocate(void* _Ptr, ulong _Bytes)
    {
        if (_Bytes >= 4096ul)
        {
            NativeMemory.AlignedFree(_Ptr);
        }
        else
        {
            NativeMemory.Free(_Ptr);
        }
    }

    /// <summary>
    /// A count whose size in bytes does not fit (bad_array_new_length).
    /// </summary>
    internal static void hyt()
    {
        throw new OutOfMemoryException("bad array new length");
    }

    /// <summary>
    /// A vector asked to hold more than its largest size (length_error).
    /// </summary>
    internal static void kjx()
    {
        throw new InvalidOperationException("vector too long");
    }

    #endregion
    #region Strings and values

    /// <summary>
    /// Compares byte by byte, then by length: negative, zero or positive, as string::compare.
    /// </summary>
    internal static unsafe int jso(std.ci* _Left, std.ci* _Right)
    {
        int common = (int)Math.Min(_Left->_Mysize, _Right->_Mysize);
        int order = new ReadOnlySpan<byte>(_Left->_Ptr, common).SequenceCompareTo(new ReadOnlySpan<byte>(_Right->_Ptr, common));
        return order != 0 ? order : _Left->_Mysize.CompareTo(_Right->_Mysize);
    }

    /// <summary>
    /// Makes _This a copy of the wide string _Right.
    /// </summary>
    internal static unsafe std.cj* pxf(std.cj* _This, std.cj* _Right)
    {
        StdString.Copy(_This, _Right->_Ptr, _Right->_Mysize);
        return _This;
    }

    private static unsafe void CopyVariant(dbcore.TVariant* _Dest, dbcore.TVariant* _Src)
    {
        *_Dest = *_Src;
        if (_Src->_Type == dbcore.TVariant.Kind.Text)
        {
            pxf(&_Dest->_Val._Text, &_Src->_Val._Text);
        }
    }

    private static unsafe void DestroyVariant(dbcore.TVariant* _Val)
    {
        if (_Val->_Type == dbcore.TVariant.Kind.Text)
        {
            StdString.Destroy(&_Val->_Val._Text);
        }
        *_Val = default;
    }

    #endregion
    #region Column/value records

    /// <summary>
    /// Builds a record in place from a column name and a value, copying both.
    /// </summary>
    internal static unsafe void kkd(std.ik* _Ptr, std.cv* _Args, dbcore.TVariant* _Last)
    {
        sbyte* name = kld(_Args);
        StdString.Copy(&_Ptr->_Name, name, (ulong)MemoryMarshal.CreateReadOnlySpanFromNullTerminated((byte*)name).Length);
        CopyVariant(&_Ptr->_Value, _Last);
    }

    /// <summary>
    /// Destroys the records, frees the buffer and leaves the vector empty.
    /// </summary>
    internal static unsafe void jsh(std.ff* _This)
    {
        if (_This->_Myfirst != null)
        {
            for (std.ik* record = _This->_Myfirst; record != _This->_Mylast; record++)
            {
                StdString.Destroy(&record->_Name);
                DestroyVariant(&record->_Value);
            }
            Deallocate(_This->_Myfirst, (ulong)(_This->_Myend - _This->_Myfirst) * 72ul);
        }
        *_This = default;
    }

    /// <summary>
    /// Moves the records into a buffer of _Newcapacity records. A capacity the vector already has
    /// leaves it as it is: the buffer never shrinks under its records.
    /// </summary>
    internal static unsafe void kkz(std.ff* _This, ulong _Newcapacity)
    {
        ulong capacity = (ulong)(_This->_Myend - _This->_Myfirst);
        if (_Newcapacity <= capacity)
        {
            return;
        }
        ulong size = (ulong)(_This->_Mylast - _This->_Myfirst);
        std.ik* buffer = kks(pys(_This), _Newcapacity);
        Buffer.MemoryCopy(_This->_Myfirst, buffer, _Newcapacity * 72ul, size * 72ul);
        if (_This->_Myfirst != null)
        {
            Deallocate(_This->_Myfirst, capacity * 72ul);
        }
        _This->_Myfirst = buffer;
        _This->_Mylast = buffer + size;
        _This->_Myend = buffer + _Newcapacity;
    }

    #endregion
    #region Tokens of a select

    internal static unsafe dbcore.token_node* nxp(dbcore.token_node* _This)
    {
        *_This = default;
        return _This;
    }

    /// <summary>
    /// A token that keeps a copy of the clause: its column, comparison and value.
    /// </summary>
    internal static unsafe dbcore.token_node* nxp(dbcore.token_node* _This, dbcore.DBClause* _Clause)
    {
        *_This = default;
        _This->_Kind = dbcore.token_node.Kind.Clause;
        StdString.Copy(&_This->_Clause._Column, _Clause->_Column._Ptr, _Clause->_Column._Mysize);
        _This->_Clause._Operator = _Clause->_Operator;
        CopyVariant(&_This->_Clause._Value, &_Clause->_Value);
        return _This;
    }

    /// <summary>
    /// A token that keeps a copy of the text.
    /// </summary>
    internal static unsafe dbcore.token_node* nxp(dbcore.token_node* _This, std.ci* _Str)
    {
        *_This = default;
        _This->_Kind = dbcore.token_node.Kind.Text;
        StdString.Copy(&_This->_Text, _Str->_Ptr, _Str->_Mysize);
        return _This;
    }

    #endregion
    #region Select results

    /// <summary>
    /// Appends an (image, value) pair to a select's results, sharing the image, and returns the
    /// new pair. The buffer grows by half when full.
    /// </summary>
    internal static unsafe std.wr* lcj(std.wq* _This, std.pn* image, std.nw* value)
    {
        if (_This->_Mylast == _This->_Myend)
        {
            ulong size = (ulong)(_This->_Mylast - _This->_Myfirst);
            ulong capacity = size + size / 2ul > size ? size + size / 2ul : size + 1ul;
            std.wr* buffer = (std.wr*)Allocate(capacity * (ulong)sizeof(std.wr));
            Buffer.MemoryCopy(_This->_Myfirst, buffer, capacity * (ulong)sizeof(std.wr), size * (ulong)sizeof(std.wr));
            if (_This->_Myfirst != null)
            {
                Deallocate(_This->_Myfirst, size * (ulong)sizeof(std.wr));
            }
            _This->_Myfirst = buffer;
            _This->_Mylast = buffer + size;
            _This->_Myend = buffer + capacity;
        }
        std.wr* pair = _This->_Mylast++;
        pair->_First = *image;
        Incref(image->_Rep);
        pair->_Second = *value;
        return pair;
    }

    internal static unsafe void lhf(std.wq* _This)
    {
        if (_This->_Myfirst != null)
        {
            for (std.wr* pair = _This->_Myfirst; pair != _This->_Mylast; pair++)
            {
                Release(&pair->_First);
            }
            Deallocate(_This->_Myfirst, (ulong)(_This->_Myend - _This->_Myfirst) * (ulong)sizeof(std.wr));
        }
        *_This = default;
    }

    #endregion
    #region Shared owners

    private static unsafe void Incref(std._Ref_count_base* _Rep)
    {
        if (_Rep != null)
        {
            Interlocked.Increment(ref _Rep->_Uses);
        }
    }

    /// <summary>
    /// Drops one owner: the last destroys the object, and the control block goes with the last
    /// weak reference.
    /// </summary>
    private static unsafe void Release(void* _Ptr)
    {
        std._Ref_count_base* rep = ((std._Ptr_base*)_Ptr)->_Rep;
        if (rep != null && Interlocked.Decrement(ref rep->_Uses) == 0)
        {
            rep->_Destroy(rep);
            if (Interlocked.Decrement(ref rep->_Weaks) == 0)
            {
                rep->_Delete_this(rep);
            }
        }
        *(std._Ptr_base*)_Ptr = default;
    }

    internal static unsafe void jra(std.qx* _This) { Release(_This); }
    internal static unsafe void jrb(std.qw* _This) { Release(_This); }
    internal static unsafe void jrd(std.qu* _This) { Release(_This); }
    internal static unsafe void jrk(std.qp* _This) { Release(_This); }
    internal static unsafe void lkd(std.xq* _This) { Release(_This); }
    internal static unsafe void lrg(std.abs* _This) { Release(_This); }
    internal static unsafe void jcq(std.ow* _This) { Release(_This); }

    /// <summary>
    /// Copy-assigns a shared owner; the new object is taken before the old one is dropped, so
    /// assigning an owner to itself keeps it.
    /// </summary>
    internal static unsafe void lhw(std.xe* _This, std.xe* _Right)
    {
        std.xe right = *_Right;
        Incref(right._Rep);
        Release(_This);
        *_This = right;
    }

    /// <summary>
    /// Builds a (long, shared path) tuple: the path is shared, the long copied.
    /// </summary>
    internal static unsafe std.vw* lnj(std.vw* _This, std._Exact_args_t _Tag, long* _This_arg, std.ot* _Ptr)
    {
        _This->_Rest._Head = *_Ptr;
        Incref(_Ptr->_Rep);
        _This->_Myfirst = *_This_arg;
        return _This;
    }

    /// <summary>
    /// Releases a folder tree's folders and frees their buffer.
    /// </summary>
    internal static unsafe void jrj(std.qm* _This)
    {
        if (_This->_Myfirst != null)
        {
            for (std.ou* folder = _This->_Myfirst; folder != _This->_Mylast; folder++)
            {
                Release(folder);
            }
            Deallocate(_This->_Myfirst, (ulong)(_This->_Myend - _This->_Myfirst) * 16ul);
        }
        *_This = default;
    }

    #endregion
    #region Sole owners

    /// <summary>
    /// The store's paths, images and previews own nothing of their own in this stand-in, so
    /// destroying one leaves nothing to release.
    /// </summary>
    internal static unsafe void jdh(dbcore.DBPath* _This) { }
    internal static unsafe void jzn(dbcore.DBImage* _This) { }
    internal static unsafe void jzw(dbcore.DBPreview* _This) { }

    /// <summary>
    /// Frees the object a sole owner holds, when it holds one; the object owns nothing inside.
    /// </summary>
    private static unsafe void DeleteOwned(void* _Owner)
    {
        void* owned = *(void**)_Owner;
        if (owned != null)
        {
            NativeMemory.Free(owned);
        }
    }

    internal static unsafe void lha(std.xt* _This) { DeleteOwned(_This); }
    internal static unsafe void lhg(std.xr* _This) { DeleteOwned(_This); }
    internal static unsafe void lhc(std.xs* _This) { DeleteOwned(_This); }
    internal static unsafe void lhd(std.wy* _This) { DeleteOwned(_This); }
    internal static unsafe void lie(std.wj* _This) { DeleteOwned(_This); }
    internal static unsafe void lio(std.wu* _This) { DeleteOwned(_This); }
    internal static unsafe void lir(std.xj* _This) { DeleteOwned(_This); }
    internal static unsafe void liz(std.wl* _This) { DeleteOwned(_This); }
    internal static unsafe void ljq(std.wi* _This) { DeleteOwned(_This); }
    internal static unsafe void ljv(std.wh* _This) { DeleteOwned(_This); }

    /// <summary>
    /// Releases and frees the one shared owner a sole owner holds.
    /// </summary>
    private static unsafe void DeleteShared(void* _Owner)
    {
        void* shared = *(void**)_Owner;
        if (shared != null)
        {
            Release(shared);
            delete(shared, 16ul);
        }
    }

    internal static unsafe void ljc(std.xk* _This)
    {
        if (_This->_Ptr != null)
        {
            lah(_This->_Ptr, 1u);
        }
    }
    internal static unsafe void lje(std.xl* _This)
    {
        if (_This->_Ptr != null)
        {
            lai(_This->_Ptr, 1u);
        }
    }
    internal static unsafe void ljk(std.wn* _This)
    {
        if (_This->_Ptr != null)
        {
            laj(_This->_Ptr, 1u);
        }
    }
    internal static unsafe void ljh(std.xn* _This) { DeleteShared(_This); }
    internal static unsafe void jri(std.ql* _This) { DeleteShared(_This); }
    internal static unsafe void lkg(std.qr* _This) { DeleteShared(_This); }
    internal static unsafe void lkl(std.xp* _This) { DeleteShared(_This); }

    /// <summary>
    /// Releases every shared owner of an array and frees it with the element count stored in the
    /// 8 bytes before the array, as new[] leaves it.
    /// </summary>
    private static unsafe void DeleteSharedArray(void* _Owner)
    {
        byte* array = *(byte**)_Owner;
        if (array != null)
        {
            long* count = (long*)array - 1;
            for (long i = 0; i < *count; i++)
            {
                Release(array + i * 16L);
            }
            delete(count, 8ul + (ulong)*count * 16ul);
        }
    }

    internal static unsafe void ljg(std.xm* _This) { DeleteSharedArray(_This); }
    internal static unsafe void lka(std.wg* _This) { DeleteSharedArray(_This); }
    internal static unsafe void lkk(std.xo* _This) { DeleteSharedArray(_This); }

    /// <summary>
    /// Takes _Val as the held string, freeing the one held before, and returns it.
    /// </summary>
    internal static unsafe std.cj* lcm(std.wt* _This, std.cj* _Val)
    {
        std.cj* old = _This->_Ptr;
        _This->_Ptr = _Val;
        if (old != null && old != _Val)
        {
            StdString.Destroy(old);
            delete(old, 32ul);
        }
        return _Val;
    }

    /// <summary>
    /// Starts holding _Val; nothing was held before.
    /// </summary>
    internal static unsafe std.wt* ldp(std.wt* _This, std.cj* _Val)
    {
        _This->_Ptr = _Val;
        return _This;
    }

    internal static unsafe void liu(std.wt* _This)
    {
        if (_This->_Ptr != null)
        {
            StdString.Destroy(_This->_Ptr);
            delete(_This->_Ptr, 32ul);
        }
    }

    #endregion
    #region Trees

    /// <summary>
    /// Steps a tree iterator to the next node in key order: the leftmost node of the right
    /// subtree, else the first ancestor reached from a left child (the head after the last).
    /// </summary>
    internal static unsafe std.xc* lhn(std.xc* _This)
    {
        std.xu* node = _This->_Ptr;
        if (node->_Right->_Isnil == 0)
        {
            node = node->_Right;
            while (node->_Left->_Isnil == 0)
            {
                node = node->_Left;
            }
        }
        else
        {
            std.xu* parent;
            while ((parent = node->_Parent)->_Isnil == 0 && node == parent->_Right)
            {
                node = parent;
            }
            node = parent;
        }
        _This->_Ptr = node;
        return _This;
    }

    /// <summary>
    /// Frees every node under _Node. Trees of either kind share the link layout of xu.
    /// </summary>
    private static unsafe void EraseTree(std.xu* _Node, ulong _NodeBytes)
    {
        while (_Node->_Isnil == 0)
        {
            EraseTree(_Node->_Right, _NodeBytes);
            std.xu* left = _Node->_Left;
            delete(_Node, _NodeBytes);
            _Node = left;
        }
    }

    /// <summary>
    /// Frees every node and the head of a tree; its values own nothing.
    /// </summary>
    internal static unsafe void lda(std.xv* _This, std.zf* _Al)
    {
        if (_This->_Myhead != null)
        {
            EraseTree(_This->_Myhead->_Parent, (ulong)sizeof(std.xu));
            delete(_This->_Myhead, (ulong)sizeof(std.xu));
        }
        *_This = default;
    }

    internal static unsafe void lcz(std.zc* _This, std.ze* _Al)
    {
        if (_This->_Myhead != null)
        {
            EraseTree((std.xu*)_This->_Myhead->_Parent, (ulong)sizeof(std.aal));
            delete(_This->_Myhead, (ulong)sizeof(std.aal));
        }
        *_This = default;
    }

    #endregion
}
