/*
 * Small unsafe helpers on Module1 that work on native memory by reading and writing 8-byte pointer
 * slots directly. The allocating helpers first compare the element count with the largest count
 * whose byte size fits in 64 bits and call hyt when it is larger. They then use ign for blocks of
 * 4096 bytes or more and @new for smaller ones, and return null for zero bytes. Other helpers step
 * 72-byte-stride iterators, swap pointer slots, or unwrap the pointer kept in a holder's first
 * word. Some run a cleanup routine and then free the object with a fixed size when bit 1 of a flag
 * word is set; many just return their argument or do nothing.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


internal unsafe partial class Module1
{
    /// <summary>
    /// Stores the element pointer _Val in the first 8 bytes of _Result, which places that iterator
    /// at _Val. _Parent is not read. It returns _Result so the call can be used inside an
    /// expression.
    /// </summary>
    internal static unsafe std.pu* kfr(std.pu* _Result, std.ik* _Val, std._Container_base0* _Parent)
    {
        *(long*)_Result = (long)_Val;
        return _Result;
    }
    /// <summary>
    /// Takes a range but does nothing, so neither iterator changes.
    /// </summary>
    internal static unsafe void kfu(std.pu* _First, std.pu* _Last)
    {
    }
    /// <summary>
    /// Copies the raw pointer held in *_UIt into the iterator's single 8-byte slot, so the iterator
    /// then points where _UIt pointed.
    /// </summary>
    internal static unsafe void kfw(std.pu* _It, std.ik** _UIt)
    {
        *(long*)_It = *(long*)_UIt;
    }
    /// <summary>
    /// Returns the iterator unchanged. kfy, kgb and many helpers below are the same kind of
    /// identity pass-through.
    /// </summary>
    internal static unsafe std.pu* kfx(std.pu* _It)
    {
        return _It;
    }
    internal static unsafe std.cv* kfy(std.cv* _It)
    {
        return _It;
    }
    /// <summary>
    /// Moves the stored address by _Off elements of 72 bytes each, so _Off = 2 adds 144 and _Off =
    /// -1 subtracts 72. No range check is made, so the caller must stay inside the buffer.
    /// </summary>
    internal static unsafe void kga(std.pu* _Where, long _Off)
    {
        *(long*)_Where = *(long*)_Where + _Off * 72L;
    }
    internal static unsafe std.pu* kgb(std.pu* _It)
    {
        return _It;
    }
    /// <summary>
    /// Hands the node to nxp. The two overloads below do the same with one extra argument, a clause
    /// or a string.
    /// </summary>
    internal static unsafe void kgd(dbcore.token_node* _Obj)
    {
        nxp(_Obj);
    }
    internal static unsafe void kge(dbcore.token_node* _Obj, dbcore.DBClause* _Clause)
    {
        nxp(_Obj, _Clause);
    }
    internal static unsafe void kgf(dbcore.token_node* _Obj, std.ci* _Str)
    {
        nxp(_Obj, _Str);
    }
    internal static unsafe dbcore.DBCloudSyncStatus* kgn(dbcore.DBCloudSyncStatus* _It)
    {
        return _It;
    }
    /// <summary>
    /// Copies only the first 4 bytes of *_Val into *_Ptr, which fits 4-byte elements. The allocator
    /// argument is not read.
    /// </summary>
    internal static unsafe void kgo(std.qk* _Al, dbcore.DBCloudSyncStatus* _Ptr, dbcore.DBCloudSyncStatus* _Val)
    {
        *(int*)_Ptr = *(int*)_Val;
    }
    internal static unsafe std.pz* kgp(std.pz* _Val)
    {
        return _Val;
    }
    internal static unsafe long* kgs(long* _Val)
    {
        return _Val;
    }
    /// <summary>
    /// Copies one 8-byte value from *_Val to *_Ptr. The allocator argument is not read.
    /// </summary>
    internal static unsafe void kgt(std.sl* _Al, long* _Ptr, long* _Val)
    {
        *_Ptr = *_Val;
    }
    internal static unsafe std.ou* kgu(std.ou* _It)
    {
        return _It;
    }
    internal static unsafe std.ou* kgw(std.ou* _Val)
    {
        return _Val;
    }
    /// <summary>
    /// Releases the node through delete with a fixed size of 72 bytes and runs no cleanup on its
    /// contents first. Anything the node owns must already be released.
    /// </summary>
    internal static unsafe void kha(std.tx* _Al, std.tn* _Ptr)
    {
        delete(_Ptr, 72ul);
    }
    internal static unsafe dbcore.token_node** khb(dbcore.token_node** _Val)
    {
        return _Val;
    }
    internal static unsafe dbcore.TVariant** khc(dbcore.TVariant** _It)
    {
        return _It;
    }
    internal static unsafe std.sy* khd(std.sy* _Val)
    {
        return _Val;
    }
    /// <summary>
    /// Runs jsh on the object viewed as std.ff but leaves its memory allocated. kif below can also
    /// free it.
    /// </summary>
    internal static unsafe void khf(dbcore.details.lh* _This)
    {
        jsh((std.ff*)_This);
    }
    internal static unsafe std.to* khg(std.to* _Val)
    {
        return _Val;
    }
    /// <summary>
    /// Swaps the two pointer slots through a temporary, moving them as raw 8-byte values. kiw, kmp,
    /// knu and kpq do the same for other pointer types.
    /// </summary>
    internal static unsafe void khh(dbcore.DBImgSelectQuery** _Left, dbcore.DBImgSelectQuery** _Right)
    {
        dbcore.DBImgSelectQuery* _Tmp = (dbcore.DBImgSelectQuery*)*(long*)_Left;
        *(long*)_Left = *(long*)_Right;
        *(long*)_Right = (long)_Tmp;
    }
    /// <summary>
    /// Allocates *_Count elements of 4 bytes. 4611686018427387903 is the largest count whose
    /// product with 4 still fits in an unsigned 64-bit value. Any larger count goes to hyt before
    /// the multiply could wrap.
    /// </summary>
    internal static unsafe dbcore.DBCloudSyncStatus* khi(std.qk* _Al, ulong* _Count)
    {
        ulong _Sz = (ulong)((long*)_Count)[0];
        if (_Sz > 4611686018427387903ul)
        {
            hyt();
        }
        ulong _Bytes = _Sz * 4ul;
        void* _Ptr;
        // A zero byte count returns null and calls no allocator, so callers must accept null for
        // an empty buffer.
        if (_Bytes != 0ul)
        {
            // At 4 bytes per element, 1024 elements make exactly 4096 bytes and take the ign path.
            // 1023 elements (4092 bytes) go to @new.
            if (_Bytes >= 4096ul)
            {
                _Ptr = ign(_Bytes);
            }
            else
            {
                _Ptr = @new(_Bytes);
            }
        }
        else
        {
            _Ptr = null;
        }
        return (dbcore.DBCloudSyncStatus*)_Ptr;
    }
    /// <summary>
    /// Same scheme as khi with 16-byte elements. 1152921504606846975 × 16 is the largest multiple
    /// of 16 within 64 bits, so a bigger count goes to hyt.
    /// </summary>
    internal static unsafe std.pz* khj(std.sj* _Al, ulong* _Count)
    {
        ulong _Sz = (ulong)((long*)_Count)[0];
        if (_Sz > 1152921504606846975ul)
        {
            hyt();
        }
        ulong _Bytes = _Sz * 16ul;
        void* _Ptr;
        if (_Bytes != 0ul)
        {
            if (_Bytes >= 4096ul)
            {
                _Ptr = ign(_Bytes);
            }
            else
            {
                _Ptr = @new(_Bytes);
            }
        }
        else
        {
            _Ptr = null;
        }
        return (std.pz*)_Ptr;
    }
    /// <summary>
    /// Converts an element count to bytes at 8 bytes each, so 3 gives 24. Counts above
    /// 2305843009213693951 go to hyt because their product would pass 64 bits.
    /// </summary>
    internal static ulong khk(ulong _Count)
    {
        if (_Count > 2305843009213693951ul)
        {
            hyt();
        }
        return _Count * 8ul;
    }
    /// <summary>
    /// Byte size at 16 bytes per element with the matching overflow bound, so 5 gives 80.
    /// </summary>
    internal static ulong khl(ulong _Count)
    {
        if (_Count > 1152921504606846975ul)
        {
            hyt();
        }
        return _Count * 16ul;
    }
    /// <summary>
    /// Does nothing with the pointer it receives.
    /// </summary>
    internal static unsafe void khm(std.ci** _Obj)
    {
    }
    internal static unsafe std.ud* khn(std.ud* _Dest, std.lw* _Src)
    {
        return _Dest;
    }
    internal static unsafe std.im* kho(std.im* _Val)
    {
        return _Val;
    }
    /// <summary>
    /// Reinterprets the allocator pointer as another type without reading it. pza, pyu, pyx, kja
    /// and pzb below work the same way.
    /// </summary>
    internal static unsafe std.tx* khq(std.uf* _Al)
    {
        return (std.tx*)_Al;
    }
    /// <summary>
    /// Reads the pointer in the first word of _This and returns the address 32 bytes past it. There
    /// is no null check, so a zero first word yields the address 32.
    /// </summary>
    internal static unsafe std.sy* khr(std.sz* _This)
    {
        return (std.sy*)(((long*)_This)[0] + 32L);
    }
    internal static unsafe std.to* pza(std.ta* _Al)
    {
        return (std.to*)_Al;
    }
    /// <summary>
    /// Reports the 4-byte element limit that khi, kjd and kiy enforce.
    /// </summary>
    internal static unsafe ulong khw(std.qk* _Al)
    {
        return 4611686018427387903ul;
    }
    internal static unsafe std.qk* pyu(std.qj* _This)
    {
        return (std.qk*)_This;
    }
    /// <summary>
    /// Reports the 16-byte element limit that khj, kje and khl enforce.
    /// </summary>
    internal static unsafe ulong khx(std.sj* _Al)
    {
        return 1152921504606846975ul;
    }
    internal static unsafe std.tk* pyx(std.sr* _This)
    {
        return (std.tk*)_This;
    }
    /// <summary>
    /// Does nothing with either argument.
    /// </summary>
    internal static unsafe void kic(std.tl* _Left, std.tl* _Right)
    {
    }
    /// <summary>
    /// Returns the element pointer held in the iterator's first word.
    /// </summary>
    internal static unsafe std.ik* kid(std.pu* _It)
    {
        return (std.ik*)*(long*)_It;
    }
    /// <summary>
    /// Runs jsh, then frees 24 bytes only when bit 1 of _Flags is set. With _Flags 0 only the
    /// cleanup happens and the memory stays allocated. _This is returned in both cases, so after a
    /// free the returned pointer must not be dereferenced.
    /// </summary>
    internal static unsafe void* kif(dbcore.details.lh* _This, uint _Flags)
    {
        jsh((std.ff*)_This);
        if ((_Flags & 1u) != 0)
        {
            delete(_This, 24ul);
        }
        return _This;
    }
    internal static unsafe std.ik** kih(std.ik** _It)
    {
        return _It;
    }
    /// <summary>
    /// Does nothing; the offset is not applied.
    /// </summary>
    internal static unsafe void kik(dbcore.DBCloudSyncStatus** _Val, long* _Off)
    {
    }
    internal static unsafe dbcore.DBCloudSyncStatus** kil(dbcore.DBCloudSyncStatus** _It)
    {
        return _It;
    }
    /// <summary>
    /// Dereferences the iterator slot and returns the element pointer it holds.
    /// </summary>
    internal static unsafe dbcore.DBCloudSyncStatus* kin(dbcore.DBCloudSyncStatus** _It)
    {
        return (dbcore.DBCloudSyncStatus*)*(long*)_It;
    }
    /// <summary>
    /// Does nothing; neither argument is changed.
    /// </summary>
    internal static unsafe void kio(long** _Val, long* _Off)
    {
    }
    internal static unsafe std.ci* kiq(std.sy* _Val)
    {
        return (std.ci*)_Val;
    }
    /// <summary>
    /// Writes *_New_val into *_Val and returns the value that was there before, so the caller takes
    /// over the previous pointer.
    /// </summary>
    internal static unsafe std.tn* kir(std.tn** _Val, std.tn** _New_val)
    {
        long _Result = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (std.tn*)_Result;
    }
    internal static unsafe void kit(std.tn** _Result)
    {
    }
    internal static unsafe dbcore.DBImgSelectQuery** kiu(dbcore.DBImgSelectQuery** _Val)
    {
        return _Val;
    }
    internal static unsafe std.to* kiv(std.to* _Val)
    {
        return _Val;
    }
    /// <summary>
    /// Same raw 8-byte swap as khh, here for lh pointers.
    /// </summary>
    internal static unsafe void kiw(dbcore.details.lh** _Left, dbcore.details.lh** _Right)
    {
        dbcore.details.lh* _Tmp = (dbcore.details.lh*)*(long*)_Left;
        *(long*)_Left = *(long*)_Right;
        *(long*)_Right = (long)_Tmp;
    }
    internal static unsafe std.ik* kix(std.ik* _Ptr)
    {
        return _Ptr;
    }
    /// <summary>
    /// Byte size for 4-byte elements, with counts above 4611686018427387903 sent to hyt. A count of
    /// 10 gives 40.
    /// </summary>
    internal static ulong kiy(ulong _Count)
    {
        if (_Count > 4611686018427387903ul)
        {
            hyt();
        }
        return _Count * 4ul;
    }
    internal static unsafe std.nj* kja(std.ta* _This)
    {
        return (std.nj*)_This;
    }
    internal static unsafe std.qk* pzb(std.sh* _This)
    {
        return (std.qk*)_This;
    }
    /// <summary>
    /// Like khi but takes the count by value. The bound check runs before the multiply, so _Sz
    /// cannot wrap.
    /// </summary>
    internal static unsafe dbcore.DBCloudSyncStatus* kjd(std.qk* _Al, ulong _Count)
    {
        if (_Count > 4611686018427387903ul)
        {
            hyt();
        }
        ulong _Sz = _Count * 4ul;
        void* _Ptr;
        if (_Sz != 0ul)
        {
            if (_Sz >= 4096ul)
            {
                _Ptr = ign(_Sz);
            }
            else
            {
                _Ptr = @new(_Sz);
            }
        }
        else
        {
            _Ptr = null;
        }
        return (dbcore.DBCloudSyncStatus*)_Ptr;
    }
    internal static unsafe std.pz* kje(std.sj* _Al, ulong _Count)
    {
        if (_Count > 1152921504606846975ul)
        {
            hyt();
        }
        ulong _Sz = _Count * 16ul;
        void* _Ptr;
        if (_Sz != 0ul)
        {
            if (_Sz >= 4096ul)
            {
                _Ptr = ign(_Sz);
            }
            else
            {
                _Ptr = @new(_Sz);
            }
        }
        else
        {
            _Ptr = null;
        }
        return (std.pz*)_Ptr;
    }
    /// <summary>
    /// Less-than predicate that is true only when jso returns a negative value for _Left against
    /// _Right. _Pred is not read, and the result is marshalled as one byte.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool kjf(std.nj* _Pred, std.ci* _Left, std.ci* _Right)
    {
        return (byte)(jso(_Left, _Right) < 0 ? 1 : 0) != 0;
    }
    /// <summary>
    /// Sets the iterator's slot directly to _It.
    /// </summary>
    internal static unsafe void kjg(std.tl* _This, std.ik* _It)
    {
        *(long*)_This = (long)_It;
    }
    /// <summary>
    /// Moves the stored address by _Off 72-byte elements and returns the same iterator. _Off = 3
    /// adds 216.
    /// </summary>
    internal static unsafe std.pu* kjh(std.pu* _Result, long _Off)
    {
        *(long*)_Result = *(long*)_Result + _Off * 72L;
        return _Result;
    }
    /// <summary>
    /// Forwards the element pointer, the argument and the end pointer to kkd. The allocator is not
    /// read.
    /// </summary>
    internal static unsafe void kjj(std.hl* _Al, std.ik* _Ptr, std.cv* _Args, dbcore.TVariant* _Last)
    {
        kkd(_Ptr, _Args, _Last);
    }
    internal static unsafe std.ik* kjk(std.hl* _Al, ulong* _Count)
    {
        ulong _Sz = (ulong)((long*)_Count)[0];
        if (_Sz > 256204778801521550ul)
        {
            hyt();
        }
        ulong _Bytes = _Sz * 72ul;
        void* _Ptr;
        if (_Bytes != 0ul)
        {
            if (_Bytes >= 4096ul)
            {
                _Ptr = ign(_Bytes);
            }
            else
            {
                _Ptr = @new(_Bytes);
            }
        }
        else
        {
            _Ptr = null;
        }
        return (std.ik*)_Ptr;
    }
    internal static unsafe std.ik* kjm(std.ik** _It)
    {
        return (std.ik*)*(long*)_It;
    }
    internal static unsafe dbcore.details.lh** kjo(dbcore.details.lh** _Val)
    {
        return _Val;
    }
    internal static unsafe std.ik* kjp(std.ik* _Ptr)
    {
        return _Ptr;
    }
    internal static unsafe std.nj* kjs(std.ui* _This)
    {
        return (std.nj*)_This;
    }
    /// <summary>
    /// Same 72-byte step as kjh, on a different iterator type, with no range check.
    /// </summary>
    internal static unsafe std.tl* kjt(std.tl* _Result, long _Off)
    {
        *(long*)_Result = *(long*)_Result + _Off * 72L;
        return _Result;
    }
    /// <summary>
    /// Returns _Result without copying anything from _Al.
    /// </summary>
    internal static unsafe std.hl* kjv(std.hl* _Result, std.hl* _Al)
    {
        return _Result;
    }
    internal static unsafe std.hl* pys(std.ff* _This)
    {
        return (std.hl*)_This;
    }
    /// <summary>
    /// Does nothing with the range.
    /// </summary>
    internal static unsafe void kjw(std.ff* _This, std.ik* _First, std.ik* _Last)
    {
    }
    /// <summary>
    /// Reports the 72-byte element limit whatever the container holds.
    /// </summary>
    internal static unsafe ulong kka(std.ff* _This)
    {
        return 256204778801521550ul;
    }
    /// <summary>
    /// Returns result unchanged without reading _Right, so nothing is assigned.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.hl* jzh(std.hl* result, std.hl* _Right)
    {
        return result;
    }
    internal static unsafe std.ik* kke(std.ik* _Ptr)
    {
        return _Ptr;
    }
    internal static unsafe std.hl* kkg(std.hl* _Al)
    {
        return _Al;
    }
    internal static unsafe std.ik** kkh(std.ik** _Val)
    {
        return _Val;
    }
    internal static unsafe std.ik* kkj(std.ik** _It)
    {
        return (std.ik*)*(long*)_It;
    }
    internal static unsafe std.hl* pyy(std.hk* _Al)
    {
        return (std.hl*)_Al;
    }
    /// <summary>
    /// Does nothing; the offset is not applied.
    /// </summary>
    internal static unsafe void kkn(std.tl* _Result, long _Off)
    {
    }
    /// <summary>
    /// Same 72-byte limit as kka, taken from the allocator side.
    /// </summary>
    internal static unsafe ulong kko(std.hl* _Al)
    {
        return 256204778801521550ul;
    }
    /// <summary>
    /// Runs jsh on the pointer in the holder's first word only when that word is nonzero, so an
    /// empty holder is a no-op. The memory is not freed here.
    /// </summary>
    internal static unsafe void kkp(std.uk* _This)
    {
        if (*(long*)_This != 0)
        {
            jsh((std.ff*)*(long*)_This);
        }
    }
    /// <summary>
    /// A capacity above the 72-byte element limit leads to a call to kjx, and kkz is called
    /// afterwards with the requested capacity.
    /// </summary>
    internal static unsafe void kkq(std.ff* _This, ulong _Newcapacity)
    {
        if (_Newcapacity > 256204778801521550ul)
        {
            kjx();
        }
        kkz(_This, _Newcapacity);
    }
    internal static unsafe std.ik* kks(std.hl* _Al, ulong _Count)
    {
        if (_Count > 256204778801521550ul)
        {
            hyt();
        }
        ulong _Sz = _Count * 72ul;
        void* _Ptr;
        if (_Sz != 0ul)
        {
            if (_Sz >= 4096ul)
            {
                _Ptr = ign(_Sz);
            }
            else
            {
                _Ptr = @new(_Sz);
            }
        }
        else
        {
            _Ptr = null;
        }
        return (std.ik*)_Ptr;
    }
    internal static unsafe std.ik* kku(std.ik* _Ptr)
    {
        return _Ptr;
    }
    internal static unsafe std.ik** kkw(std.ik** _Val)
    {
        return _Val;
    }
    /// <summary>
    /// Byte size for 72-byte elements with the same upper bound, so 3 gives 216.
    /// </summary>
    internal static ulong kky(ulong _Count)
    {
        if (_Count > 256204778801521550ul)
        {
            hyt();
        }
        return _Count * 72ul;
    }
    internal static unsafe std.ik* klb(std.ik* _Ptr)
    {
        return _Ptr;
    }
    /// <summary>
    /// Reads the first word of _This as a pointer to signed bytes.
    /// </summary>
    internal static unsafe sbyte* kld(std.cv* _This)
    {
        return (sbyte*)*(long*)_This;
    }
    /// <summary>
    /// Placement form that returns _Where and ignores the size and tag, so the object is built in
    /// memory the caller already owns. The overloads at 538, 556 and 587 act the same.
    /// </summary>
    internal static unsafe void* @new(ulong _Size, void* _Where, r.__clr_placement_new_t _Tag)
    {
        return _Where;
    }
    /// <summary>
    /// Passes the image to jzn. knr and kpl below do the same for paths and previews through jdh
    /// and jzw.
    /// </summary>
    internal static unsafe void kmm(dbcore.DBImage* _Obj)
    {
        jzn(_Obj);
    }
    internal static unsafe void kmp(dbcore.DBImage** _Left, dbcore.DBImage** _Right)
    {
        dbcore.DBImage* _Tmp = (dbcore.DBImage*)*(long*)_Left;
        *(long*)_Left = *(long*)_Right;
        *(long*)_Right = (long)_Tmp;
    }
    internal static unsafe dbcore.DBImage** kmq(dbcore.DBImage** _Val)
    {
        return _Val;
    }
    internal static unsafe void* @new(ulong _Size, void* _Where, x.__clr_placement_new_t _Tag)
    {
        return _Where;
    }
    internal static unsafe void knr(dbcore.DBPath* _Obj)
    {
        jdh(_Obj);
    }
    internal static unsafe void knu(dbcore.DBPath** _Left, dbcore.DBPath** _Right)
    {
        dbcore.DBPath* _Tmp = (dbcore.DBPath*)*(long*)_Left;
        *(long*)_Left = *(long*)_Right;
        *(long*)_Right = (long)_Tmp;
    }
    internal static unsafe dbcore.DBPath** knv(dbcore.DBPath** _Val)
    {
        return _Val;
    }
    internal static unsafe void* @new(ulong _Size, void* _Where, o.__clr_placement_new_t _Tag)
    {
        return _Where;
    }
    /// <summary>
    /// Same pattern as kif, with jra as the cleanup and a 16-byte free when bit 1 of _Flags is set.
    /// </summary>
    internal static unsafe void* kph(std.qg* _This, uint _Flags)
    {
        jra((std.qx*)_This);
        if ((_Flags & 1u) != 0)
        {
            delete(_This, 16ul);
        }
        return _This;
    }
    internal static unsafe dbcore.DBPreview* kpj(std.qx* _This)
    {
        return (dbcore.DBPreview*)*(long*)_This;
    }
    internal static unsafe void kpl(dbcore.DBPreview* _Obj)
    {
        jzw(_Obj);
    }
    internal static unsafe void kpq(dbcore.DBPreview** _Left, dbcore.DBPreview** _Right)
    {
        dbcore.DBPreview* _Tmp = (dbcore.DBPreview*)*(long*)_Left;
        *(long*)_Left = *(long*)_Right;
        *(long*)_Right = (long)_Tmp;
    }
    internal static unsafe dbcore.DBPreview** kpr(dbcore.DBPreview** _Val)
    {
        return _Val;
    }
    internal static unsafe void* @new(ulong _Size, void* _Where, w.__clr_placement_new_t _Tag)
    {
        return _Where;
    }
    /// <summary>
    /// Placement counterpart that frees nothing, because the memory belongs to the caller.
    /// </summary>
    internal static unsafe void delete(void* _Where, void* _Place, w.__clr_placement_new_t _Tag)
    {
    }
    /// <summary>
    /// Runs pxf on _Result viewed as std.cj with ws, then returns _Result.
    /// </summary>
    internal static unsafe dbcore.TVariant._VAL* pyc(dbcore.TVariant._VAL* _Result, std.cj* ws)
    {
        pxf(((std.cj*)_Result), ws);
        return _Result;
    }
    /// <summary>
    /// Sets only the first 4-byte field to -1 and leaves all other bytes as they were.
    /// </summary>
    internal static unsafe dbcore.AppInfo* kth(dbcore.AppInfo* _Result)
    {
        ((int*)_Result)[0] = -1;
        return _Result;
    }
    /// <summary>
    /// Passes the tree to jrj viewed as std.qm. The helpers down to ktv likewise forward their
    /// object under another pointer type.
    /// </summary>
    internal static unsafe void kti(dbcore.DBRefFolderTree* _This)
    {
        jrj((std.qm*)_This);
    }
    internal static unsafe void ktl(std.vw* _This)
    {
        jcq((std.ow*)_This);
    }
    internal static unsafe void ktm(std.vx* _This)
    {
        jcq((std.ow*)_This);
    }
    internal static unsafe void ktn(std.vy* _This)
    {
        jcq((std.ow*)_This);
    }
    internal static unsafe void ktq(std.wb* _This)
    {
        ljk((std.wn*)_This);
    }
    internal static unsafe void kts(std.wd* _This)
    {
        // Passes the same object to lda twice, once viewed as std.xv and once as std.zf. kwh does
        // the same.
        lda((std.xv*)_This, (std.zf*)_This);
    }
    internal static unsafe void ktv(std.wf* _This)
    {
        lcz((std.zc*)_This, (std.ze*)_This);
    }
    /// <summary>
    /// Unwraps the pointer stored in the holder's first word. The helpers from kud to kvr below do
    /// the same for other holder types.
    /// </summary>
    internal static unsafe std.pv* kty(std.qa* _This)
    {
        return (std.pv*)*(long*)_This;
    }
    internal static unsafe dbcore.DBImage* kud(std.pn* _This)
    {
        return (dbcore.DBImage*)*(long*)_This;
    }
    internal static unsafe dbcore.DBPath* kug(std.ot* _This)
    {
        return (dbcore.DBPath*)*(long*)_This;
    }
    internal static unsafe dbcore.DBImgSelectQuery* kuk(std.pq* _This)
    {
        return (dbcore.DBImgSelectQuery*)*(long*)_This;
    }
    internal static unsafe dbcore.DBFilter* kup(std.oh* _This)
    {
        return (dbcore.DBFilter*)*(long*)_This;
    }
    internal static unsafe dbcore.DBRefFolder* kuq(std.ou* _This)
    {
        return (dbcore.DBRefFolder*)*(long*)_This;
    }
    internal static unsafe dbcore.DBImgHistoryState* kuu(std.px* _This)
    {
        return (dbcore.DBImgHistoryState*)*(long*)_This;
    }
    internal static unsafe std.wn* kuw(std.wn* _Val)
    {
        return _Val;
    }
    internal static unsafe std.wc* kuz(std.wc* _It)
    {
        return _It;
    }
    internal static unsafe dbcore.DBPreview* kvd(std.qg* _This)
    {
        return (dbcore.DBPreview*)*(long*)_This;
    }
    /// <summary>
    /// True when the holder's first word is nonzero. _Right is never read, so the result only says
    /// whether the holder is empty.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool kve(std.qg* _Left, void* _Right)
    {
        return (byte)(*(long*)_Left == 0 ? 0 : 1) != 0;
    }
    internal static unsafe dbcore.DBEntitySelectQuery* kvg(std.wp* _This)
    {
        return (dbcore.DBEntitySelectQuery*)*(long*)_This;
    }
    /// <summary>
    /// Forwards both arguments to lcj and returns its result.
    /// </summary>
    internal static unsafe std.wr* kvh(std.wq* _This, std.pn* param_0, std.nw* param_1)
    {
        return lcj(_This, param_0, param_1);
    }
    internal static unsafe dbcore.DBResource* kvk(std.qf* _This)
    {
        return (dbcore.DBResource*)*(long*)_This;
    }
    /// <summary>
    /// Forwards to lcm and returns its result. kxe calls the same routine but drops the result.
    /// </summary>
    internal static unsafe std.cj* kvl(std.wt* _This, std.cj* param_0)
    {
        return lcm(_This, param_0);
    }
    internal static unsafe std.wt* kvm(std.wt* _It)
    {
        return _It;
    }
    internal static unsafe dbcore.DBPathSelectQuery* kvr(std.wx* _This)
    {
        return (dbcore.DBPathSelectQuery*)*(long*)_This;
    }
    internal static unsafe void kvt(std.wy* _This)
    {
        lhd(_This);
    }
    internal static unsafe void kvu(std.wq* _This)
    {
        lhf(_This);
    }
    /// <summary>
    /// Reads the first word as a pointer and returns the address 32 bytes past it, the same step as
    /// khr.
    /// </summary>
    internal static unsafe long* kvy(std.wz* _This)
    {
        return (long*)(((long*)_This)[0] + 32L);
    }
    internal static unsafe void kwb(std.xa* _This)
    {
        lcz((std.zc*)_This, (std.ze*)_This);
    }
    /// <summary>
    /// Runs lhn on _Result viewed as std.xc and returns _Result.
    /// </summary>
    internal static unsafe std.xb* kwc(std.xb* _Result)
    {
        lhn((std.xc*)_Result);

        return _Result;
    }
    internal static unsafe std.we* kwd(std.xb* _This)
    {
        return (std.we*)(((long*)_This)[0] + 32L);
    }
    internal static unsafe void kwh(std.xd* _This)
    {
        lda((std.xv*)_This, (std.zf*)_This);
    }
    /// <summary>
    /// Calls lhw with both objects viewed as std.xe and returns _Result.
    /// </summary>
    internal static unsafe std.wa* pzh(std.wa* _Result, std.wa* _Right)
    {
        lhw((std.xe*)_Result, (std.xe*)_Right);
        return _Result;
    }
    internal static unsafe std.xg* kwm(std.xf* _This)
    {
        return (std.xg*)(((long*)_This)[0] + 32L);
    }
    internal static unsafe void kwt(std.wj* _This)
    {
        lie(_This);
    }
    internal static unsafe void kwy(std.wu* _This)
    {
        lio(_This);
    }
    internal static unsafe void kxa(std.xj* _This)
    {
        lir(_This);
    }
    internal static unsafe std.cj* kxc(std.wt* _This)
    {
        return (std.cj*)*(long*)_This;
    }
    internal static unsafe void kxe(std.wt* _This, std.cj* _Val)
    {
        lcm(_This, _Val);
    }
    internal static unsafe void pzi(std.wt* _This, std.cj* _Val)
    {
        ldp(_This, _Val);
    }
    internal static unsafe void kxf(std.wt* _This)
    {
        liu(_This);
    }
    internal static unsafe void kxi(std.wl* _This)
    {
        liz(_This);
    }
    internal static unsafe void kxk(std.ww* _This)
    {
        lhc((std.xs*)_This);
    }
    internal static unsafe void kxl(std.wx* _This)
    {
        lha((std.xt*)_This);
    }
    internal static unsafe std.qf* kxn(std.xk* _This)
    {
        return (std.qf*)*(long*)_This;
    }
    internal static unsafe void kxo(std.xk* _This)
    {
        ljc(_This);
    }
    /// <summary>
    /// Nonzero test on the first word, the same as kve.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool kxp(std.qf* _This)
    {
        return (byte)(*(long*)_This == 0 ? 0 : 1) != 0;
    }
    internal static unsafe std.qd* kxr(std.xl* _This)
    {
        return (std.qd*)*(long*)_This;
    }
    internal static unsafe void kxs(std.xl* _This)
    {
        lje(_This);
    }
    internal static unsafe void kxt(std.wp* _This)
    {
        lhg((std.xr*)_This);
    }
    /// <summary>
    /// Returns the address of slot _Pos in a buffer of 16-byte slots whose start sits in the first
    /// word, so _Pos 3 gives start + 48. _Pos is not range-checked.
    /// </summary>
    internal static unsafe std.qg* kxu(std.xm* _This, ulong _Pos)
    {
        return (std.qg*)(*(long*)_This + (long)(_Pos * 16ul));
    }
    internal static unsafe std.qg* kxx(std.xm* _This)
    {
        return (std.qg*)*(long*)_This;
    }
    internal static unsafe void kxy(std.xm* _This)
    {
        ljg(_This);
    }
    internal static unsafe std.oh* kya(std.xn* _This)
    {
        return (std.oh*)*(long*)_This;
    }
    internal static unsafe void kyb(std.xn* _This)
    {
        ljh(_This);
    }
    internal static unsafe std.px* kyd(std.wn* _This)
    {
        return (std.px*)*(long*)_This;
    }
    internal static unsafe void kyg(std.wn* _This)
    {
        ljk(_This);
    }
    /// <summary>
    /// Nonzero test on the first word, the same as kve.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool kyi(std.px* _This)
    {
        return (byte)(*(long*)_This == 0 ? 0 : 1) != 0;
    }
    internal static unsafe void kyk(std.wi* _This)
    {
        ljq(_This);
    }
    internal static unsafe void kyn(std.wh* _This)
    {
        ljv(_This);
    }
    /// <summary>
    /// Same 16-byte slot indexing as kxu for another holder type, so _Pos 0 is the buffer start.
    /// </summary>
    internal static unsafe std.pn* kyp(std.wg* _This, ulong _Pos)
    {
        return (std.pn*)(*(long*)_This + (long)(_Pos * 16ul));
    }
    internal static unsafe std.pn* kys(std.wg* _This)
    {
        return (std.pn*)*(long*)_This;
    }
    internal static unsafe void kyv(std.wg* _This)
    {
        lka(_This);
    }
    /// <summary>
    /// Nonzero test on the first word, the same as kve.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool kyx(std.pn* _This)
    {
        return (byte)(*(long*)_This == 0 ? 0 : 1) != 0;
    }
    internal static unsafe void kyy(std.vp* _This)
    {
        lkd((std.xq*)_This);
    }
    internal static unsafe void kza(std.qa* _This)
    {
        lkg((std.qr*)_This);
    }
    internal static unsafe std.pz* kzc(std.ql* _This)
    {
        return (std.pz*)*(long*)_This;
    }
    internal static unsafe void kzd(std.ql* _This)
    {
        jri(_This);
    }
    internal static unsafe std.ou* kzg(std.qi* _This)
    {
        return (std.ou*)*(long*)_This;
    }
    /// <summary>
    /// Same 16-byte slot indexing, with no range check on _Pos.
    /// </summary>
    internal static unsafe std.ot* kzh(std.xo* _This, ulong _Pos)
    {
        return (std.ot*)(*(long*)_This + (long)(_Pos * 16ul));
    }
    internal static unsafe std.ot* kzk(std.xo* _This)
    {
        return (std.ot*)*(long*)_This;
    }
    internal static unsafe void kzl(std.xo* _This)
    {
        lkk(_This);
    }
    /// <summary>
    /// Nonzero test on the first word, the same as kve.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool kzm(std.ot* _This)
    {
        return (byte)(*(long*)_This == 0 ? 0 : 1) != 0;
    }
    internal static unsafe std.os* kzo(std.xp* _This)
    {
        return (std.os*)*(long*)_This;
    }
    internal static unsafe void kzp(std.xp* _This)
    {
        lkl(_This);
    }
    internal static unsafe std.lw* iib(std.lw* _Result)
    {
        return _Result;
    }
    /// <summary>
    /// Stores _Pnode in _Result's first word. _Plist is not recorded.
    /// </summary>
    internal static unsafe std.xb* laf(std.xb* _Result, std.xu* _Pnode, std.xv* _Plist)
    {
        *(long*)_Result = (long)_Pnode;
        return _Result;
    }
    /// <summary>
    /// Runs lrg, then frees 16 bytes when bit 1 of _Flags is set, and returns _This either way.
    /// lah, lai, laj and lak below follow the same order with their own cleanup routines.
    /// </summary>
    internal static unsafe void* lag(std.vq* _This, uint _Flags)
    {
        lrg((std.abs*)_This);
        if ((_Flags & 1u) != 0)
        {
            delete(_This, 16ul);
        }
        return _This;
    }
    internal static unsafe void* lah(std.qf* _This, uint _Flags)
    {
        jrb((std.qw*)_This);
        if ((_Flags & 1u) != 0)
        {
            delete(_This, 16ul);
        }
        return _This;
    }
    internal static unsafe void* lai(std.qd* _This, uint _Flags)
    {
        jrd((std.qu*)_This);
        if ((_Flags & 1u) != 0)
        {
            delete(_This, 16ul);
        }
        return _This;
    }
    internal static unsafe void* laj(std.px* _This, uint _Flags)
    {
        jrk((std.qp*)_This);
        if ((_Flags & 1u) != 0)
        {
            delete(_This, 16ul);
        }
        return _This;
    }
    /// <summary>
    /// Uses lkd for cleanup, the same routine kyy calls, before the optional 16-byte free.
    /// </summary>
    internal static unsafe void* lak(std.vp* _This, uint _Flags)
    {
        lkd((std.xq*)_This);
        if ((_Flags & 1u) != 0)
        {
            delete(_This, 16ul);
        }
        return _This;
    }
    /// <summary>
    /// Returns its argument unchanged. The helpers through lfd below are identity pass-throughs.
    /// </summary>
    internal static unsafe std.ci* lal(std.ci* _This)
    {
        return _This;
    }
    internal static unsafe std.pv* lam(std.pv* _This)
    {
        return _This;
    }
    internal static unsafe std.pv* lao(std.pv* _It)
    {
        return _It;
    }
    internal static unsafe dbcore.AppInfo* laq(dbcore.AppInfo* _This)
    {
        return _This;
    }
    internal static unsafe dbcore.DBReactor* las(dbcore.DBReactor* _It)
    {
        return _It;
    }
    internal static unsafe std.ot* lau(std.ot* _This)
    {
        return _This;
    }
    internal static unsafe dbcore.DBRefFolderTree* law(dbcore.DBRefFolderTree* _This)
    {
        return _This;
    }
    internal static unsafe dbcore.DBRefFolderTree* lay(dbcore.DBRefFolderTree* _It)
    {
        return _It;
    }
    internal static unsafe std.pn* lbb(std.pn* _This)
    {
        return _This;
    }
    internal static unsafe std.pm* lbd(std.pm* _This)
    {
        return _This;
    }
    internal static unsafe std.nw* lbf(std.nw* _It)
    {
        return _It;
    }
    internal static unsafe std.ot* lbh(std.ot* _This)
    {
        return _This;
    }
    internal static unsafe std.pn* lbi(std.pn* _This)
    {
        return _This;
    }
    internal static unsafe sbyte** lbk(sbyte** _Val)
    {
        return _Val;
    }
    internal static unsafe dbcore.TVariant* lbl(dbcore.TVariant* _This)
    {
        return _This;
    }
    internal static unsafe std.px* lbs(std.px* _This)
    {
        return _This;
    }
    internal static unsafe std.wn* lbu(std.wn* _This)
    {
        return _This;
    }
    internal static unsafe std.wb* lbw(std.wb* _This)
    {
        return _This;
    }
    internal static unsafe std.wc* lbz(std.wc* _It)
    {
        return _It;
    }
    internal static unsafe dbcore.DBFilter* lcb(dbcore.DBFilter* _This)
    {
        return _This;
    }
    internal static unsafe dbcore.DBEntitySelectQuery* lce(dbcore.DBEntitySelectQuery* _This)
    {
        return _This;
    }
    internal static unsafe std.pn* lch(std.pn* _This)
    {
        return _This;
    }
    internal static unsafe std.nw* lci(std.nw* _It)
    {
        return _It;
    }
    internal static unsafe std.cj* lcl(std.cj* _It)
    {
        return _It;
    }
    internal static unsafe std.px* lcn(std.px* _This)
    {
        return _This;
    }
    internal static unsafe std.wt* lco(std.wt* _This)
    {
        return _This;
    }
    internal static unsafe dbcore.DBVolumeSelectQuery* lcr(dbcore.DBVolumeSelectQuery* _This)
    {
        return _This;
    }
    internal static unsafe dbcore.DBPathSelectQuery* lcu(dbcore.DBPathSelectQuery* _This)
    {
        return _This;
    }
    internal static unsafe std.wa* ldc(std.wa* _This)
    {
        return _This;
    }
    /// <summary>
    /// Forwards to lnj with a default-initialized _Exact_args_t tag and returns _This.
    /// </summary>
    internal static unsafe std.vw* ldf(std.vw* _This, long* _This_arg, std.ot* _Ptr)
    {
        std._Exact_args_t _Tag = default;
        lnj(_This, _Tag, _This_arg, _Ptr);

        return _This;
    }
    internal static unsafe std.cj* ldn(std.cj* _This)
    {
        return _This;
    }
    internal static unsafe std.qf* ldv(std.qf* _This)
    {
        return _This;
    }
    internal static unsafe std.qd* ldx(std.qd* _This)
    {
        return _This;
    }
    internal static unsafe std.qg* ldz(std.qg* _It)
    {
        return _It;
    }
    internal static unsafe std.oh* lea(std.oh* _This)
    {
        return _This;
    }
    internal static unsafe std.px* leb(std.px* _This)
    {
        return _This;
    }
    internal static unsafe std.pn* len(std.pn* _This)
    {
        return _This;
    }
    internal static unsafe std.vp* ler(std.vp* _This)
    {
        return _This;
    }
    internal static unsafe std.pz* lev(std.pz* _This)
    {
        return _This;
    }
    internal static unsafe std.pz* lew(std.pz* _This)
    {
        return _This;
    }
    internal static unsafe std.ou* lez(std.ou* _This)
    {
        return _This;
    }
    internal static unsafe std.ot* lfc(std.ot* _This)
    {
        return _This;
    }
    internal static unsafe std.os* lfd(std.os* _This)
    {
        return _This;
    }
    /// <summary>
    /// Wraps _Ptr by writing it as the first word of _Result. lfy, lgg, lgl and lgq do the same for
    /// other pointer types.
    /// </summary>
    internal static unsafe std.aac* lfq(std.aac* _Result, dbcore.DBPath* _Ptr)
    {
        *(long*)_Result = (long)_Ptr;
        return _Result;
    }
    internal static unsafe std.aae* lfy(std.aae* _Result, dbcore.DBResource* _Ptr)
    {
        *(long*)_Result = (long)_Ptr;
        return _Result;
    }
    internal static unsafe std.aag* lgg(std.aag* _Result, dbcore.DBPreview* _Ptr)
    {
        *(long*)_Result = (long)_Ptr;
        return _Result;
    }
    internal static unsafe std.aai* lgl(std.aai* _Result, dbcore.DBImgHistoryState* _Ptr)
    {
        *(long*)_Result = (long)_Ptr;
        return _Result;
    }
    internal static unsafe std.aak* lgq(std.aak* _Result, dbcore.DBImage* _Ptr)
    {
        *(long*)_Result = (long)_Ptr;
        return _Result;
    }
    /// <summary>
    /// Unwraps the query pointer in the first word. lhh below does the same for entity queries.
    /// </summary>
    internal static unsafe dbcore.DBPathSelectQuery* lhb(std.xt* _This)
    {
        return (dbcore.DBPathSelectQuery*)*(long*)_This;
    }
    internal static unsafe std.zb* lhe(std.wq* _It)
    {
        return (std.zb*)_It;
    }
    internal static unsafe dbcore.DBEntitySelectQuery* lhh(std.xr* _This)
    {
        return (dbcore.DBEntitySelectQuery*)*(long*)_This;
    }
    /// <summary>
    /// Stores the node pointer in _Result's first word. _Plist is not kept.
    /// </summary>
    internal static unsafe std.wz* lhi(std.wz* _Result, std.aal* _Pnode, std.zc* _Plist)
    {
        *(long*)_Result = (long)_Pnode;
        return _Result;
    }
    /// <summary>
    /// Returns _Result without reading _Al.
    /// </summary>
    internal static unsafe std.ze* lhk(std.ze* _Result, std.ze* _Al)
    {
        return _Result;
    }
    /// <summary>
    /// lhl and pzm return the same address viewed as std.zc, and lhm and pzn return it as std.ze.
    /// This is the pair that kwb passes to lcz.
    /// </summary>
    internal static unsafe std.zc* lhl(std.xa* _This)
    {
        return (std.zc*)_This;
    }
    internal static unsafe std.zc* pzm(std.xa* _This)
    {
        return (std.zc*)_This;
    }
    internal static unsafe std.ze* lhm(std.xa* _This)
    {
        return (std.ze*)_This;
    }
    internal static unsafe std.ze* pzn(std.xa* _This)
    {
        return (std.ze*)_This;
    }
    /// <summary>
    /// Reads the node pointer in the first word and returns the address 32 bytes past it.
    /// </summary>
    internal static unsafe std.we* lho(std.xc* _This)
    {
        return (std.we*)(((long*)_This)[0] + 32L);
    }
    /// <summary>
    /// Stores _Pnode in _Result's first word, as laf does. _Plist is not read.
    /// </summary>
    internal static unsafe std.xc* lhp(std.xc* _Result, std.xu* _Pnode, std.xv* _Plist)
    {
        *(long*)_Result = (long)_Pnode;
        return _Result;
    }
    /// <summary>
    /// lhq and lhr return the same address viewed as std.xv and as std.zf, the two views that kwh
    /// passes to lda.
    /// </summary>
    internal static unsafe std.xv* lhq(std.xd* _This)
    {
        return (std.xv*)_This;
    }
    internal static unsafe std.zf* lhr(std.xd* _This)
    {
        return (std.zf*)_This;
    }
}
