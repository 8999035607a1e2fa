internal partial class Module1
{
    /// <summary>
    /// Returns the pointer that *_Val held before the call and stores the pointer read from
    /// *_New_val in its place. _New_val points at the new pointer; it is not the new pointer
    /// itself. Example: if *_Val is A and *_New_val is B, then afterwards *_Val is B and A is
    /// returned. The old value passes through a long only to carry the address across the casts,
    /// and nothing is released.
    /// </summary>
    internal static unsafe mipl.AIMaskingObject* ExchangeAiMaskingPointer(mipl.AIMaskingObject** _Val, void** _New_val)
    {
        // The old value has to be captured before the next line overwrites the slot, or the caller
        // would get the new pointer back.
        long _Result = (long)(*_Val);
        *_Val = (mipl.AIMaskingObject*)(*_New_val);
        return (mipl.AIMaskingObject*)(_Result);
    }
    /// <summary>
    /// Returns the pointer unchanged, with no null check and no copy of what it points to. The
    /// other PassThrough methods in this class work the same way for their own types.
    /// </summary>
    internal static unsafe NativeLayouts.bgv* PassThroughBgv(NativeLayouts.bgv* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.bgo* PassThroughBgo(NativeLayouts.bgo* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.bgp* PassThroughBgp(NativeLayouts.bgp* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.bez* PassThroughBez(NativeLayouts.bez* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.ali* PassThroughAli(NativeLayouts.ali* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.uc* PassThroughUc(NativeLayouts.uc* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.bgy* PassThroughBgyValue(NativeLayouts.bgy* _Val)
    {
        return (_Val);
    }
    internal static unsafe NativeLayouts.bgy* PassThroughBgy(NativeLayouts.bgy* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.bgx* PassThroughBgxValue(NativeLayouts.bgx* _Val)
    {
        return (_Val);
    }
    internal static unsafe NativeLayouts.bgx* PassThroughBgx(NativeLayouts.bgx* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.aoi* PassThroughAoi(NativeLayouts.aoi* _Val)
    {
        return (_Val);
    }
    internal static unsafe NativeLayouts.bdg* PassThroughBdg(NativeLayouts.bdg* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.tb* PassThroughTb(NativeLayouts.tb* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.wf* PassThroughWf(NativeLayouts.wf* _Arg)
    {
        return (_Arg);
    }
    /// <summary>
    /// Reinterprets the amd address as a signed-byte pointer. No bytes are read or converted.
    /// </summary>
    internal static unsafe sbyte* CastToSbytePointer(NativeLayouts.amd* _Source)
    {
        return ((sbyte*)_Source);
    }
    /// <summary>
    /// Reads the raw byte behind the bool and returns it as a signed byte, so a stored true of 1
    /// gives 1 and false gives 0. The byte is not normalized first.
    /// </summary>
    internal static unsafe sbyte ReadSbyteFlag(bool* _Source)
    {
        return ((sbyte)(*(byte*)_Source));
    }
    internal static unsafe NativeLayouts.ProfileSource* PassThroughRs(NativeLayouts.ProfileSource* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.yx* PassThroughYx(NativeLayouts.yx* _Arg)
    {
        return (_Arg);
    }
    /// <summary>
    /// Works the same way as ExchangeAiMaskingPointer, but for a byte-pointer slot: the old value
    /// is returned and *_New_val is installed.
    /// </summary>
    internal static unsafe byte* ExchangeBytePointer(byte** _Val, void** _New_val)
    {
        long _Result = (long)(*_Val);
        *_Val = (byte*)(*_New_val);
        return (byte*)(_Result);
    }
    internal static unsafe int* PassThroughInt(int* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe void DeallocateObjectRange(mipl.AIMaskingObject* _First, mipl.AIMaskingObject* _Last, NativeLayouts.biu* _Al)
    {
    }
    internal static unsafe NativeLayouts.adx* PassThroughAdx(NativeLayouts.adx* _Arg)
    {
        return (_Arg);
    }
    /// <summary>
    /// Swaps two 64-bit values through a temporary. When both arguments name the same location, the
    /// value ends up as it was.
    /// </summary>
    internal static unsafe void SwapUlongValues(ulong* _Left, ulong* _Right)
    {
        ulong _Result = (*_Left);
        *_Left = (*_Right);
        *_Right = ((_Result));
    }
    /// <summary>
    /// Swaps the two pointer slots, not the objects they point to, so no reference count is
    /// touched. The Swap methods below for rj, ami, bna, vj and aah follow the same three steps.
    /// </summary>
    internal static unsafe void SwapRefCountBasePointers(NativeLayouts._Ref_count_base** _Left, NativeLayouts._Ref_count_base** _Right)
    {
        NativeLayouts._Ref_count_base* _Result = (*_Left);
        *_Left = (*_Right);
        *_Right = (_Result);
    }
    internal static unsafe void SwapRjPointers(NativeLayouts.rj** _Left, NativeLayouts.rj** _Right)
    {
        NativeLayouts.rj* _Result = (*_Left);
        *_Left = (*_Right);
        *_Right = (_Result);
    }
    internal static unsafe void SwapAmiPointers(NativeLayouts.ami** _Left, NativeLayouts.ami** _Right)
    {
        NativeLayouts.ami* _Result = (*_Left);
        *_Left = (*_Right);
        *_Right = (_Result);
    }
    /// <summary>
    /// Treats the first 8 bytes of the bjw as a pointer and hands it to zvg only when it is
    /// non-zero. A zero first word makes the call a no-op. The first word is left as it was
    /// afterwards.
    /// </summary>
    internal static unsafe void ReleaseBjwBuffer(NativeLayouts.bjw* _Self)
    {
        ulong _Myfirst = (ulong)(*(long*)_Self);
        if (0UL != (_Myfirst))
        {
            zvg(_Myfirst);
        }
    }
    internal static unsafe void DisposeBjx(NativeLayouts.bjx* _Self)
    {
    }
    /// <summary>
    /// Requests above the bound go to aabg, and the code then reaches aabh. The bound is the same
    /// constant that MaxBgwSize and MaxBiuSize return and that AllocateElements checks.
    /// </summary>
    internal static unsafe void ReserveBgwCapacity(NativeLayouts.bgw* _Self, ulong _Newcapacity)
    {
        if (4611686018427387903UL < _Newcapacity)
        {
            aabg();
        }
        aabh(_Self, _Newcapacity);
    }
    /// <summary>
    /// Reads the first 8 bytes of the block and returns them as an interface pointer, with no null
    /// check. Several Read methods below follow this first-word pattern with other block and target
    /// types.
    /// </summary>
    internal static unsafe mipl.ImageDetectionPublicInterface* ReadBitPointer(NativeLayouts.SizedBlock36* _Self)
    {
        return (mipl.ImageDetectionPublicInterface*)(*(long*)_Self);
    }
    /// <summary>
    /// Returns a fixed bound and never reads _Self. ReserveBgwCapacity compares requests against
    /// this same value.
    /// </summary>
    internal static unsafe ulong MaxBgwSize(NativeLayouts.bgw* _Self)
    {
        return 4611686018427387903UL;
    }
    /// <summary>
    /// Returns the same fixed bound and never reads _Al. AllocateElements sends counts above it to
    /// xnl.
    /// </summary>
    internal static unsafe ulong MaxBiuSize(NativeLayouts.biu* _Al)
    {
        return 4611686018427387903UL;
    }
    internal static unsafe NativeLayouts.rj* PassThroughRj(NativeLayouts.rj* _Val)
    {
        return (_Val);
    }
    internal static unsafe NativeLayouts.biu* PassThroughBiu(NativeLayouts.biu* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe mipl.AIMaskingObject** PassThroughObjectPointerPointer(mipl.AIMaskingObject** _Arg)
    {
        return (_Arg);
    }
    internal static unsafe mipl.AIMaskingObject** PassThroughObjectPointerIterator(mipl.AIMaskingObject** _Arg)
    {
        return (_Arg);
    }
    /// <summary>
    /// Dereferences the slot and returns the pointer stored there; the iterator is not advanced.
    /// ReadObjectAtSentinel and ReadObjectAtValue below do the same.
    /// </summary>
    internal static unsafe mipl.AIMaskingObject* ReadObjectAtIterator(mipl.AIMaskingObject** _It)
    {
        return ((*_It));
    }
    internal static unsafe mipl.AIMaskingObject* ReadObjectAtSentinel(mipl.AIMaskingObject** _Se)
    {
        return ((*_Se));
    }
    internal static unsafe mipl.AIMaskingObject* ReadObjectAtValue(mipl.AIMaskingObject** _Val)
    {
        return ((*_Val));
    }
    internal static unsafe byte** PassThroughBytePointerPointer(byte** _Arg)
    {
        return (_Arg);
    }
    internal static unsafe ulong* PassThroughUlongPointer(ulong* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts._Ref_count_base** PassThroughRefCountBasePointer(NativeLayouts._Ref_count_base** _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.rj** PassThroughRjPointer(NativeLayouts.rj** _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.ami** PassThroughAmiPointer(NativeLayouts.ami** _Arg)
    {
        return (_Arg);
    }
    internal static unsafe void DisposeRj(NativeLayouts.rj* _Obj)
    {
    }
    /// <summary>
    /// Reads the count through the pointer and forwards it to AllocateElements, so the zero, bound
    /// and size rules all come from that method.
    /// </summary>
    internal static unsafe mipl.AIMaskingObject* AllocateObjectsFromCount(NativeLayouts.biu* _Al, ulong* _Count)
    {
        return (AllocateElements(_Al, (((*_Count)))));
    }
    internal static unsafe void DisposeBkj(NativeLayouts.NativeRecord16* _Self)
    {
    }
    /// <summary>
    /// Only when _Dealloc is true does _Self reach the two-argument delete, with a size of 16; when
    /// it is false the call does nothing. The bool is marshaled as a single byte (U1). Every other
    /// Deallocate method here that takes _Dealloc has this shape.
    /// </summary>
    internal static unsafe void DeallocateBkk(NativeLayouts.bkk* _Self, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(_Self, 16UL);
        }
    }
    internal static unsafe void DeallocateBkl(NativeLayouts.bkl* _Self, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(_Self, 16UL);
        }
    }
    internal static unsafe void DeallocateBkm(NativeLayouts.bkm* _Self, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(_Self, 16UL);
        }
    }
    internal static unsafe void DeallocateBkn(NativeLayouts.bkn* _Self, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(_Self, 16UL);
        }
    }
    internal static unsafe void DeallocateBko(NativeLayouts.bko* _Self, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(_Self, 16UL);
        }
    }
    internal static unsafe void DeallocateBkp(NativeLayouts.bkp* _Self, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(_Self, 16UL);
        }
    }
    internal static unsafe void DeallocateBkq(NativeLayouts.bkq* _Self, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(_Self, 16UL);
        }
    }
    internal static unsafe void DeallocateBkr(NativeLayouts.bkr* _Self, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(_Self, 16UL);
        }
    }
    internal static unsafe void DeallocateBks(NativeLayouts.bks* _Self, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(_Self, 16UL);
        }
    }
    internal static unsafe void DeallocateBkt(NativeLayouts.bkt* _Self, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(_Self, 16UL);
        }
    }
    internal static unsafe void DeallocateBku(NativeLayouts.bku* _Self, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(_Self, 16UL);
        }
    }
    internal static unsafe mipl.AIMaskingObject* AllocateElements(NativeLayouts.biu* _Al, ulong _Count)
    {
        // Counts above the bound go to xnl first. This is the same bound that MaxBiuSize returns.
        if (4611686018427387903UL < _Count)
        {
            xnl();
        }
        {
            // 4 bytes per element matches CopyIntToObject and AssignIntToObject, which each move
            // exactly 4 bytes per object.
            ulong _Bytes = ((_Count * 4UL));
            // The boundary is inclusive: exactly 4096 bytes takes the yun route.
            if (4096UL <= _Bytes)
            {
                return ((mipl.AIMaskingObject*)(yun(_Bytes)));
            }
            else if (0UL != _Bytes)
            {
                // Recomputes the same product as _Bytes; this branch is reached only for 1 to 4095
                // bytes.
                return ((mipl.AIMaskingObject*)(@new(((_Count * 4UL)))));
            }
            else
            {
                return ((mipl.AIMaskingObject*)(null));
            }
        }
    }
    /// <summary>
    /// Reads the bool's raw byte, so any non-zero byte counts as true, then calls ajuj. The result
    /// of ajuj is discarded here, while AssignFlagRjReturn below returns it.
    /// </summary>
    internal static unsafe void AssignFlagRj(NativeLayouts.rj* _Obj, bool* _Flag)
    {
        ajuj(_Obj, (*(byte*)_Flag) != 0);
        return;
    }
    internal static unsafe mipl.AIMaskingObject** PassThroughObjectPointerArg(mipl.AIMaskingObject** _Arg)
    {
        return (_Arg);
    }
    internal static unsafe mipl.AIMaskingObject* PassThroughObjectValue(mipl.AIMaskingObject* _Val)
    {
        return (_Val);
    }
    internal static unsafe mipl.AIMaskingObject* PassThroughObjectPtr(mipl.AIMaskingObject* _Ptr)
    {
        return (_Ptr);
    }
    internal static unsafe NativeLayouts.bgw* PassThroughBgw(NativeLayouts.bgw* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe mipl.PresetInfo* PassThroughPresetInfo(mipl.PresetInfo* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe mipl.StateInfo* PassThroughStateInfo(mipl.StateInfo* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe mipl.DepthMapData* PassThroughDepthMapData(mipl.DepthMapData* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.bgu* PassThroughBgu(NativeLayouts.bgu* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.CharBuffer* PassThroughGr(NativeLayouts.CharBuffer* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe mipl.RenderedData* PassThroughRenderedData(mipl.RenderedData* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.bgv* PassThroughBgvArg(NativeLayouts.bgv* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.aga* PassThroughAga(NativeLayouts.aga* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.bji* PassThroughBji(NativeLayouts.bji* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.bjk* PassThroughBjk(NativeLayouts.bjk* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.bjg* PassThroughBjg(NativeLayouts.bjg* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.agz* PassThroughAgz(NativeLayouts.agz* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.ahs* PassThroughAhs(NativeLayouts.ahs* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.ahd* PassThroughAhd(NativeLayouts.ahd* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.bjj* PassThroughBjj(NativeLayouts.bjj* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.bjm* PassThroughBjm(NativeLayouts.bjm* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.bjl* PassThroughBjl(NativeLayouts.bjl* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.bjf* PassThroughBjf(NativeLayouts.bjf* _Arg)
    {
        return (_Arg);
    }
    /// <summary>
    /// Does the same byte-to-bool conversion as AssignFlagRj but returns the rj pointer that ajuj
    /// gives back, so calls can be chained.
    /// </summary>
    internal static unsafe NativeLayouts.rj* AssignFlagRjReturn(NativeLayouts.rj* _Location, bool* _Flag)
    {
        return ajuj(_Location, (*(byte*)_Flag) != 0);
    }
    internal static unsafe mipl.AIMaskingObject* PassThroughObjectArg(mipl.AIMaskingObject* _Arg)
    {
        return (_Arg);
    }
    /// <summary>
    /// Copies the first 4 bytes of _Source into _Ptr, which is the element size AllocateElements
    /// reserves per object. _Al is not read.
    /// </summary>
    internal static unsafe void CopyIntToObject(NativeLayouts.biu* _Al, mipl.AIMaskingObject* _Ptr, mipl.AIMaskingObject* _Source)
    {
        ((int*)_Ptr)[0] = ((int*)_Source)[0];
    }
    internal static unsafe NativeLayouts.ads* PassThroughAds(NativeLayouts.ads* _Arg)
    {
        return (_Arg);
    }
    /// <summary>
    /// Performs the same exchange as ExchangeAiMaskingPointer, for a CharBuffer pointer slot.
    /// </summary>
    internal static unsafe NativeLayouts.CharBuffer* ExchangeGrPointer(NativeLayouts.CharBuffer** _Val, void** _New_val)
    {
        long _Result = (long)(*_Val);
        *_Val = (NativeLayouts.CharBuffer*)(*_New_val);
        return (NativeLayouts.CharBuffer*)(_Result);
    }
    /// <summary>
    /// Makes the same 4-byte copy as CopyIntToObject and returns _Location for chaining.
    /// </summary>
    internal static unsafe mipl.AIMaskingObject* AssignIntToObject(mipl.AIMaskingObject* _Location, mipl.AIMaskingObject* _Source)
    {
        ((int*)_Location)[0] = ((int*)_Source)[0];
        return (_Location);
    }
    internal static unsafe NativeLayouts.CharBuffer** PassThroughGrPointer(NativeLayouts.CharBuffer** _Arg)
    {
        return (_Arg);
    }
    /// <summary>
    /// Placement form: no memory is obtained, _Size is ignored, and _Where comes back as the
    /// result. The tag type only picks this overload; each PlacementNew below behaves the same way
    /// for its own tag.
    /// </summary>
    internal static unsafe void* PlacementNew(ulong _Size, void* _Where, Batches.__clr_placement_new_t _Tag)
    {
        return _Where;
    }
    /// <summary>
    /// This is the matching placement delete and takes no action, so the storage at _Where stays
    /// with whoever supplied it. The delete overloads with other tags below are the same.
    /// </summary>
    internal static unsafe void delete(void* _Ptr, void* _Where, global::Batches.__clr_placement_new_t _Tag)
    {
    }
    /// <summary>
    /// Reads the first 8 bytes of the gx as a char pointer.
    /// </summary>
    internal static unsafe char* ReadCharPointer(NativeLayouts.gx* _Self)
    {
        return (char*)(*(long*)_Self);
    }
    internal static unsafe mipl.aah* ReadAahFromBmz(NativeLayouts.SizedBlock53* _Self)
    {
        return (mipl.aah*)(*(long*)_Self);
    }
    internal static unsafe mipl.aah* ReadAahFromBnj(NativeLayouts.bnj* _Self)
    {
        return (mipl.aah*)((*(long*)_Self));
    }
    /// <summary>
    /// Adds _Idx times 3 to the stored address as a byte offset, so each index step is 3 bytes.
    /// Example: stored address 1000 with _Idx 4 gives 1012. No bounds or null check is made.
    /// </summary>
    internal static unsafe mipl.aah* IndexAahBnj(NativeLayouts.bnj* _Self, ulong _Idx)
    {
        return (mipl.aah*)(((long)(_Idx * 3UL) + (*(long*)_Self)));
    }
    /// <summary>
    /// Hands the stored pointer to ajuh only when it is non-zero. The slot keeps its value
    /// afterwards, unlike MoveAssignBnj and ReleaseBnjOwnership, which zero a slot.
    /// </summary>
    internal static unsafe void ReleaseBnjBuffer(NativeLayouts.bnj* _Self)
    {
        ulong _Myptr = (ulong)((*(long*)_Self));
        if (0UL != (_Myptr))
        {
            ajuh((void*)_Myptr);
        }
    }
    internal static unsafe mipl.ayn* ReadAynFromBnk(NativeLayouts.bnk* _Self)
    {
        return (mipl.ayn*)((*(long*)_Self));
    }
    /// <summary>
    /// Does the same as ReleaseBnjBuffer for the ayn pointer in the first word of a bnk.
    /// </summary>
    internal static unsafe void ReleaseBnkBuffer(NativeLayouts.bnk* _Self)
    {
        ulong _Myptr = (ulong)((*(long*)_Self));
        if (0UL != (_Myptr))
        {
            ajuh((void*)_Myptr);
        }
    }
    /// <summary>
    /// Returns true when the first 8 bytes of the holder are non-zero. The 0/1 byte is compared
    /// with zero again, and the result is marshaled as one byte. IsSkNull further down gives the
    /// inverse answer.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsNonNullSk(NativeLayouts.SkHolder* _Self)
    {
        return ((byte)(((*(long*)_Self) == 0 ? 0 : 1))) != 0;
    }
    internal static unsafe NativeLayouts.abw* PassThroughAbw(NativeLayouts.abw* _Arg)
    {
        return (_Arg);
    }
    /// <summary>
    /// Reinterprets one layout pointer as another: the address is unchanged and no field is read.
    /// CastToBnq, CastBnjToBmp and CastBnoToBmp work the same way.
    /// </summary>
    internal static unsafe NativeLayouts.bmp* CastToBmp(NativeLayouts.bno* _Self)
    {
        return ((NativeLayouts.bmp*)(_Self));
    }
    internal static unsafe NativeLayouts.bnq* CastToBnq(NativeLayouts.bnp* _Self)
    {
        return ((NativeLayouts.bnq*)(_Self));
    }
    internal static unsafe mipl.vj* ReadVjFromSm(NativeLayouts.SizedBlock61* _Self)
    {
        return (mipl.vj*)((*(long*)_Self));
    }
    internal static unsafe NativeLayouts.pt* PassThroughPt(NativeLayouts.pt* _Arg)
    {
        return (_Arg);
    }
    /// <summary>
    /// Compares only the first 8 bytes of each ProfileSource, so two sources whose first words
    /// match count as equal whatever else they hold.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AreRsEqual(NativeLayouts.ProfileSource* _Left, NativeLayouts.ProfileSource* _Right)
    {
        return (((*(long*)_Left) == (*(long*)_Right)) ? true : false);
    }
    /// <summary>
    /// Returns true when the first 8 bytes are zero. _Null is never read and only selects this
    /// overload. IsWfNull, IsRsNull and IsSkNull have the same shape.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsRuNull(NativeLayouts.VectorRange* _Left, void* _Null)
    {
        return (((*(long*)_Left) == (0)) ? true : false);
    }
    internal static unsafe mipl.vj* ReadVjFromSk(NativeLayouts.SkHolder* _Self)
    {
        return (mipl.vj*)((*(long*)_Self));
    }
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsWfNull(NativeLayouts.wf* _Left, void* _Null)
    {
        return (((*(long*)_Left) == (0)) ? true : false);
    }
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsRsNull(NativeLayouts.ProfileSource* _Left, void* _Null)
    {
        return (((*(long*)_Left) == (0)) ? true : false);
    }
    /// <summary>
    /// Forwards to ajvi with the arguments and size unchanged. The two Copy methods below do the
    /// same with ajvj and ajvk, with source and target as named by src and dst.
    /// </summary>
    internal static unsafe void CopyAynToRy(mipl.ayn* src, mipl.RecordLayout* dst, ulong size)
    {
        ajvi(src, dst, size);
    }
    internal static unsafe void CopyAahToRy(mipl.aah* src, mipl.RecordLayout* dst, ulong size)
    {
        ajvj(src, dst, size);
    }
    internal static unsafe void CopyRyToAah(mipl.RecordLayout* src, mipl.aah* dst, ulong size)
    {
        ajvk(src, dst, size);
    }
    /// <summary>
    /// Writes zero into the first word without passing the old value to ajuh. ReplaceAahInBnj, by
    /// contrast, hands the old value off.
    /// </summary>
    internal static unsafe NativeLayouts.bnj* ResetBnj(NativeLayouts.bnj* _Self, void* _Null)
    {
        (*(long*)_Self) = 0;
        return (_Self);
    }
    internal static unsafe mipl.bna* ReadBnaFromBhj(NativeLayouts.bhj* _Self)
    {
        return (mipl.bna*)(*(long*)_Self);
    }
    /// <summary>
    /// Moves ownership by taking _Right's pointer and zeroing _Right. It then installs the pointer
    /// in _Self and hands _Self's previous pointer to ajuh if that was non-null. Example: with
    /// _Self holding A and _Right holding B, afterwards _Self holds B, _Right holds 0, and A has
    /// gone to ajuh.
    /// </summary>
    internal static unsafe NativeLayouts.bnj* MoveAssignBnj(NativeLayouts.bnj* _Self, NativeLayouts.bnj* _Right)
    {
        // Without this guard, a move into itself would zero the slot, store the same pointer back,
        // and then hand that still-stored pointer to ajuh.
        if ((nint)_Self != (nint)(_Right))
        {
            // The old pointer is read before either slot is written, since the write to _Self
            // would lose it.
            mipl.aah* _Old_val = (mipl.aah*)(*(long*)_Self);
            mipl.aah* _New_val = (mipl.aah*)((*(long*)_Right));
            (*(long*)_Right) = 0;
            (*(long*)_Self) = (long)(_New_val);
            if ((mipl.aah*)(null) != (_Old_val))
            {
                ajuh((_Old_val));
            }
        }
        return (_Self);
    }
    internal static unsafe NativeLayouts.bhj* PassThroughBhj(NativeLayouts.bhj* _Arg)
    {
        return (_Arg);
    }
    /// <summary>
    /// _Self is not read; _Ptr goes straight to ajuh with no null test here. DeallocateBnqAyn does
    /// the same for an ayn pointer.
    /// </summary>
    internal static unsafe void DeallocateBmpAah(NativeLayouts.bmp* _Self, mipl.aah* _Ptr)
    {
        ajuh((_Ptr));
    }
    internal static unsafe void DeallocateBnqAyn(NativeLayouts.bnq* _Self, mipl.ayn* _Ptr)
    {
        ajuh((_Ptr));
    }
    internal static unsafe NativeLayouts.sz* PassThroughSz(NativeLayouts.sz* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe void SwapBnaPointers(mipl.bna** _Left, mipl.bna** _Right)
    {
        mipl.bna* _Result = (*_Left);
        *_Left = (*_Right);
        *_Right = (_Result);
        return;
    }
    internal static unsafe void SwapVjPointers(mipl.vj** _Left, mipl.vj** _Right)
    {
        mipl.vj* _Result = (*_Left);
        *_Left = (*_Right);
        *_Right = (_Result);
        return;
    }
    internal static unsafe mipl.bna* ReadBnaFromBne(NativeLayouts.SizedBlock60* _Self)
    {
        return (mipl.bna*)(*(long*)_Self);
    }
    /// <summary>
    /// Returns the stored pointer and zeroes the slot, so a later ReleaseBnjBuffer on this bnj
    /// passes nothing to ajuh. The caller then holds the returned value.
    /// </summary>
    internal static unsafe mipl.aah* ReleaseBnjOwnership(NativeLayouts.bnj* _Self)
    {
        long _Val = ((*(long*)_Self));
        (*(long*)_Self) = 0;
        return (mipl.aah*)(_Val);
    }
    internal static unsafe mipl.ColorProfile* ReadColorProfileFromAch(NativeLayouts.SizedBlock15* _Self)
    {
        return (mipl.ColorProfile*)((*(long*)_Self));
    }
    internal static unsafe NativeLayouts.ProfileSource* PassThroughRsArg(NativeLayouts.ProfileSource* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe mipl.vj* PassThroughVj(mipl.vj* _Val)
    {
        return (_Val);
    }
    internal static unsafe mipl.im* PassThroughIm(mipl.im* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.ProfileSource* PassThroughRsValue(NativeLayouts.ProfileSource* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe mipl.im* PassThroughImValue(mipl.im* _Arg)
    {
        return (_Arg);
    }
    /// <summary>
    /// Overwrites the first word with _Ptr. The earlier value is not passed to ajuh; AssignAahToBnj
    /// behaves the same way.
    /// </summary>
    internal static unsafe NativeLayouts.bnk* AssignAynToBnk(NativeLayouts.bnk* _Self, mipl.ayn* _Ptr)
    {
        (*(long*)_Self) = (long)(_Ptr);
        return (_Self);
    }
    internal static unsafe NativeLayouts.bnj* AssignAahToBnj(NativeLayouts.bnj* _Self, mipl.aah* _Ptr)
    {
        (*(long*)_Self) = (long)(_Ptr);
        return (_Self);
    }
    internal static unsafe NativeLayouts.bnj* PassThroughBnj(NativeLayouts.bnj* _Arg)
    {
        return (_Arg);
    }
    /// <summary>
    /// Zeroes the first word; the tag only selects this overload.
    /// </summary>
    internal static unsafe NativeLayouts.bno* ZeroInitBno(NativeLayouts.bno* _Self, NativeLayouts._Zero_then_variadic_args_t _Tag)
    {
        (*(long*)_Self) = 0;
        return (_Self);
    }
    internal static unsafe NativeLayouts.bnj* PassThroughBnjValue(NativeLayouts.bnj* _Val)
    {
        return (_Val);
    }
    /// <summary>
    /// Installs _Ptr first and only then hands the previous pointer to ajuh if it was non-null.
    /// This way the slot no longer refers to the old value when ajuh runs.
    /// </summary>
    internal static unsafe void ReplaceAahInBnj(NativeLayouts.bnj* _Self, mipl.aah* _Ptr)
    {
        mipl.aah* _Old_value = (mipl.aah*)(*(long*)_Self);
        (*(long*)_Self) = (long)(_Ptr);
        if ((mipl.aah*)(null) != (_Old_value))
        {
            ajuh((_Old_value));
        }
    }
    internal static unsafe NativeLayouts.bmp* PassThroughBmp(NativeLayouts.bmp* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe mipl.bna** PassThroughBnaPointer(mipl.bna** _Arg)
    {
        return (_Arg);
    }
    internal static unsafe mipl.vj** PassThroughVjPointer(mipl.vj** _Arg)
    {
        return (_Arg);
    }
    internal static unsafe mipl.aah* ExchangeAahPointer(mipl.aah** _Val, void** _New_val)
    {
        long _Result = (long)(*_Val);
        *_Val = (mipl.aah*)(*_New_val);
        return (mipl.aah*)(_Result);
    }
    internal static unsafe void SwapAahPointers(mipl.aah** _Left, mipl.aah** _Right)
    {
        mipl.aah* _Result = (*_Left);
        *_Left = (*_Right);
        *_Right = (_Result);
        return;
    }
    internal static unsafe NativeLayouts.bmp* CastBnjToBmp(NativeLayouts.bnj* _Self)
    {
        return ((NativeLayouts.bmp*)(_Self));
    }
    internal static unsafe void DisposeBoh(NativeLayouts.boh* _Self)
    {
    }
    internal static unsafe NativeLayouts.bmp* CastBnoToBmp(NativeLayouts.bno* _Self)
    {
        return ((NativeLayouts.bmp*)(_Self));
    }
    internal static unsafe NativeLayouts.bmp* PassThroughBmpValue(NativeLayouts.bmp* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.abw* PassThroughAbwArg(NativeLayouts.abw* _Arg)
    {
        return (_Arg);
    }
    /// <summary>
    /// Copies the pointer read from *_Ptr into the first word and leaves *_Ptr unchanged, so both
    /// locations hold the same pointer afterwards. The tag only picks the overload.
    /// </summary>
    internal static unsafe NativeLayouts.bnp* InitBnpFromAyn(NativeLayouts.bnp* _Self, NativeLayouts._Zero_then_variadic_args_t _Tag, mipl.ayn** _Ptr)
    {
        (*(long*)_Self) = (long)((*_Ptr));
        return (_Self);
    }
    internal static unsafe NativeLayouts.bno* InitBnoFromAah(NativeLayouts.bno* _Self, NativeLayouts._Zero_then_variadic_args_t _Tag, mipl.aah** _Ptr)
    {
        (*(long*)_Self) = (long)((*_Ptr));
        return (_Self);
    }
    /// <summary>
    /// Does the same exchange as ExchangeAahPointer, except the new value comes through a typed
    /// slot. *_New_val is left as it was.
    /// </summary>
    internal static unsafe mipl.aah* ExchangeAahPointerPair(mipl.aah** _Val, mipl.aah** _New_val)
    {
        long _Result = (long)(*_Val);
        *_Val = (*_New_val);
        return (mipl.aah*)(_Result);
    }
    internal static unsafe mipl.aah** PassThroughAahPointer(mipl.aah** _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.bmp* PassThroughBmpVal(NativeLayouts.bmp* _Val)
    {
        return (_Val);
    }
    /// <summary>
    /// Does the same as InitBnoFromAah; _Val1 is never read, and the tag only selects this
    /// overload.
    /// </summary>
    internal static unsafe NativeLayouts.bno* InitBnoFromBmpAah(NativeLayouts.bno* _Self, NativeLayouts._One_then_variadic_args_t _Tag, NativeLayouts.bmp* _Val1, mipl.aah** _Ptr)
    {
        (*(long*)_Self) = (long)((*_Ptr));
        return (_Self);
    }
    internal static unsafe mipl.ayn** PassThroughAynPointer(mipl.ayn** _Arg)
    {
        return (_Arg);
    }
    internal static unsafe mipl.aah** PassThroughAahPointerArg(mipl.aah** _Arg)
    {
        return (_Arg);
    }
    internal static unsafe void* PlacementNew(ulong _Size, void* _Where, Snapshots.__clr_placement_new_t _Tag)
    {
        return _Where;
    }
    internal static unsafe void delete(void* _Ptr, void* _Where, global::Snapshots.__clr_placement_new_t _Tag)
    {
    }
    internal static unsafe void* PlacementNew(ulong _Size, void* _Where, Bitmaps.__clr_placement_new_t _Tag)
    {
        return _Where;
    }
    internal static unsafe void delete(void* _Ptr, void* _Where, global::Bitmaps.__clr_placement_new_t _Tag)
    {
    }
    internal static unsafe NativeLayouts.bhr* PassThroughBhr(NativeLayouts.bhr* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe void* PlacementNew(ulong _Size, void* _Where, bv.__clr_placement_new_t _Tag)
    {
        return _Where;
    }
    internal static unsafe void delete(void* _Ptr, void* _Where, global::bv.__clr_placement_new_t _Tag)
    {
    }
    internal static unsafe void* PlacementNew(ulong _Size, void* _Where, Contexts.__clr_placement_new_t _Tag)
    {
        return _Where;
    }
    internal static unsafe void delete(void* _Ptr, void* _Where, global::Contexts.__clr_placement_new_t _Tag)
    {
    }
    /// <summary>
    /// Views the bxc as a bxn and calls abcx, which is the same call DestroyBxn makes; only the
    /// pointer type differs.
    /// </summary>
    internal static unsafe void DestroyBxcAsBxn(NativeLayouts.bxc* _Self)
    {
        abcx(((NativeLayouts.bxn*)(_Self)));
    }
    internal static unsafe void DestroyBxn(NativeLayouts.bxn* _Self)
    {
        abcx(_Self);
    }
    internal static unsafe NativeLayouts.bxl* PassThroughBxl(NativeLayouts.bxl* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.bxc* PassThroughBxc(NativeLayouts.bxc* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.bxb* PassThroughBxb(NativeLayouts.bxb* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.bxm* PassThroughBxm(NativeLayouts.bxm* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe void* PlacementNew(ulong _Size, void* _Where, Caches.__clr_placement_new_t _Tag)
    {
        return _Where;
    }
    internal static unsafe void delete(void* _Ptr, void* _Where, global::Caches.__clr_placement_new_t _Tag)
    {
    }
    internal static unsafe mipl.Composer* PassThroughComposer(mipl.Composer* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe mipl.Composer* PassThroughComposerValue(mipl.Composer* _Val)
    {
        return (_Val);
    }
    /// <summary>
    /// Passes the composer to ajwe and nothing else. DeleteComposer makes the same call before its
    /// optional delete.
    /// </summary>
    internal static unsafe void FinalizeComposer(mipl.Composer* _Obj)
    {
        ajwe(_Obj);
    }
    /// <summary>
    /// Always calls ajwe first. Then, only when bit 0 of _Flags is set, it passes _Self to delete
    /// with a size of 16. Examples: flags 1 or 3 do both steps, while flags 0 or 2 do only ajwe.
    /// The same address is returned either way.
    /// </summary>
    internal static unsafe void* DeleteComposer(mipl.Composer* _Self, uint _Flags)
    {
        ajwe(_Self);
        if (0U != ((_Flags) & 1U))
        {
            delete(_Self, 16UL);
        }
        return (_Self);
    }
    internal static unsafe void DeallocateCbb(NativeLayouts.cbb* _Self, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(_Self, 16UL);
        }
    }
    /// <summary>
    /// Forwards to ajwd and discards its result. AssignComposer below returns that result instead.
    /// </summary>
    internal static unsafe void MoveAssignComposer(mipl.Composer* _Obj, mipl.Composer* _Source)
    {
        ajwd(_Obj, _Source);
    }
    internal static unsafe mipl.GenerativeProcessorBase.RequestInput* PassThroughRequestInput(mipl.GenerativeProcessorBase.RequestInput* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.bxy* PassThroughBxy(NativeLayouts.bxy* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe mipl.Composer* AssignComposer(mipl.Composer* _Location, mipl.Composer* _Source)
    {
        return ajwd(_Location, _Source);
    }
    internal static unsafe void* PlacementNew(ulong _Size, void* _Where, Offsets.__clr_placement_new_t _Tag)
    {
        return _Where;
    }
    internal static unsafe void delete(void* _Ptr, void* _Where, global::Offsets.__clr_placement_new_t _Tag)
    {
    }
    /// <summary>
    /// Reinterprets the bwz as a ccu and calls abko, the same call DestroyCcu makes. DestroyBxa
    /// likewise views its argument as a cct and calls abkk, as DestroyCct does.
    /// </summary>
    internal static unsafe void DestroyBwz(NativeLayouts.bwz* _Self)
    {
        abko(((NativeLayouts.ccu*)(_Self)));
    }
    internal static unsafe void DestroyBxa(NativeLayouts.bxa* _Self)
    {
        abkk(((NativeLayouts.cct*)(_Self)));
    }
    internal static unsafe void DestroyCct(NativeLayouts.cct* _Self)
    {
        abkk(_Self);
    }
    internal static unsafe void DestroyCcu(NativeLayouts.ccu* _Self)
    {
        abko(_Self);
    }
    internal static unsafe NativeLayouts.bxa* PassThroughBxa(NativeLayouts.bxa* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.bwz* PassThroughBwz(NativeLayouts.bwz* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe void* PlacementNew(ulong _Size, void* _Where, Slots.__clr_placement_new_t _Tag)
    {
        return _Where;
    }
    internal static unsafe void delete(void* _Ptr, void* _Where, global::Slots.__clr_placement_new_t _Tag)
    {
    }
    internal static unsafe void DeallocateCgd(NativeLayouts.cgd* _Self, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(_Self, 16UL);
        }
    }
    internal static unsafe void DeallocateCge(NativeLayouts.cge* _Self, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(_Self, 16UL);
        }
    }
    internal static unsafe mipl.NoAlphaRender.Data* PassThroughNoAlphaData(mipl.NoAlphaRender.Data* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe mipl.GenerativeProcessorBase.OutState* PassThroughOutState(mipl.GenerativeProcessorBase.OutState* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.cdc* PassThroughCdc(NativeLayouts.cdc* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe NativeLayouts.cdd* PassThroughCdd(NativeLayouts.cdd* _Arg)
    {
        return (_Arg);
    }
    internal static unsafe void* PlacementNew(ulong _Size, void* _Where, Pages.__clr_placement_new_t _Tag)
    {
        return _Where;
    }
    internal static unsafe void delete(void* _Ptr, void* _Where, global::Pages.__clr_placement_new_t _Tag)
    {
    }
    internal static unsafe void* PlacementNew(ulong _Size, void* _Where, Rings.__clr_placement_new_t _Tag)
    {
        return _Where;
    }
    internal static unsafe void delete(void* _Ptr, void* _Where, global::Rings.__clr_placement_new_t _Tag)
    {
    }
    internal static unsafe void* PlacementNew(ulong _Size, void* _Where, Tokens.__clr_placement_new_t _Tag)
    {
        return _Where;
    }
    internal static unsafe void delete(void* _Ptr, void* _Where, global::Tokens.__clr_placement_new_t _Tag)
    {
    }
    internal static unsafe void* PlacementNew(ulong _Size, void* _Where, Cells.__clr_placement_new_t _Tag)
    {
        return _Where;
    }
    internal static unsafe void delete(void* _Ptr, void* _Where, global::Cells.__clr_placement_new_t _Tag)
    {
    }
    /// <summary>
    /// Has the same shape as DeleteComposer, but calls ajwr and passes a size of 8 to delete when
    /// bit 0 of _Flags is set.
    /// </summary>
    internal static unsafe void* DeleteGenRestorationProcessor(mipl.GenRestorationProcessor* _Self, uint _Flags)
    {
        ajwr(_Self);
        if (0U != ((_Flags) & 1U))
        {
            delete(_Self, 8UL);
        }
        return (_Self);
    }
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsSkNull(NativeLayouts.SkHolder* _Left, void* _Null)
    {
        return (((*(long*)_Left) == (0)) ? true : false);
    }
    internal static unsafe void* PlacementNew(ulong _Size, void* _Where, Vectors.__clr_placement_new_t _Tag)
    {
        return _Where;
    }
    internal static unsafe void delete(void* _Ptr, void* _Where, global::Vectors.__clr_placement_new_t _Tag)
    {
    }
    internal static unsafe void* PlacementNew(ulong _Size, void* _Where, cc.__clr_placement_new_t _Tag)
    {
        return _Where;
    }
    internal static unsafe void delete(void* _Ptr, void* _Where, global::cc.__clr_placement_new_t _Tag)
    {
    }
    /// <summary>
    /// Copies through the PathBase view: yda runs on _Self, then ydc copies from _Source. The guard
    /// ensures yda never runs on the object that ydc is about to read from.
    /// </summary>
    internal static unsafe NativeLayouts.filesystem.PathHolder* AssignPath(NativeLayouts.filesystem.PathHolder* _Self, NativeLayouts.PathBase* _Source)
    {
        if ((nint)_Self != (nint)(_Source))
        {
            yda(((NativeLayouts.PathBase*)(_Self)));
            ydc(((NativeLayouts.PathBase*)(_Self)), _Source);
        }
        return (_Self);
    }
    /// <summary>
    /// Calls xzo on the PathBase view and returns _Self so calls can be chained.
    /// </summary>
    internal static unsafe NativeLayouts.filesystem.PathHolder* ClearPath(NativeLayouts.filesystem.PathHolder* _Self)
    {
        xzo(((NativeLayouts.PathBase*)(_Self)));
        return (_Self);
    }
    /// <summary>
    /// Follows the same flag rule as DeleteGenRestorationProcessor, with ajwv as the first call and
    /// a size of 8.
    /// </summary>
    internal static unsafe void* DeleteSmartSearchProcessor(mipl.SmartSearchProcessor* _Self, uint _Flags)
    {
        ajwv(_Self);
        if (0U != ((_Flags) & 1U))
        {
            delete(_Self, 8UL);
        }
        return (_Self);
    }
    /// <summary>
    /// Reads the first word of the cua as a SearchableImage pointer without changing it.
    /// </summary>
    internal static unsafe mipl.SearchableImage* ReadSearchableImage(NativeLayouts.cua* _Self)
    {
        return (mipl.SearchableImage*)((*(long*)_Self));
    }
    /// <summary>
    /// Passes the whole holder to acee, not just the pointer in its first word.
    /// </summary>
    internal static unsafe void DestroySearchableImageHolder(NativeLayouts.cua* _Self)
    {
        acee(_Self);
    }
    /// <summary>
    /// Returns the stored pointer and zeroes the slot, the same hand-over that ReleaseBnjOwnership
    /// performs.
    /// </summary>
    internal static unsafe sbyte* ReleaseCubPointer(msclr.interop.details.cub* _Self)
    {
        long _Ptr = ((*(long*)_Self));
        (*(long*)_Self) = 0;
        return (sbyte*)(_Ptr);
    }
    internal static unsafe sbyte* ReadCubPointer(msclr.interop.details.cub* _Self)
    {
        return (sbyte*)((*(long*)_Self));
    }
    /// <summary>
    /// Passes the stored pointer to ajuh. The slot keeps its value, so ReadCubPointer still returns
    /// the same address afterwards.
    /// </summary>
    internal static unsafe void FreeCub(msclr.interop.details.cub* _Self)
    {
        ajuh((void*)((*(long*)_Self)));
    }
    /// <summary>
    /// Stores ajva's result for _size in the first word, replacing what was there, and returns
    /// _Self.
    /// </summary>
    internal static unsafe msclr.interop.details.cub* AllocateCub(msclr.interop.details.cub* _Self, ulong _size)
    {
        (*(long*)_Self) = (long)ajva(_size);
        return (_Self);
    }
    /// <summary>
    /// Uses the same self-check and yda-then-ydc order as AssignPath, applied to a PathBase
    /// directly. The early return leaves a self-assignment untouched.
    /// </summary>
    internal static unsafe NativeLayouts.PathBase* AssignLo(NativeLayouts.PathBase* _Self, NativeLayouts.PathBase* _Right)
    {
        if ((nint)_Self == (nint)(_Right))
        {
            return (_Self);
        }
        yda(((_Self)));
        ydc(((_Self)), _Right);
        return (_Self);
    }
}
