/*
 * Thin unsafe helpers over native memory layouts. Most of them read or write the first 8 bytes of
 * a holder as a pointer, reinterpret one holder pointer as another, or pass an argument straight
 * back, so callers can treat native container, stream, smart-pointer and error structures as raw
 * addresses. A few carry real logic: byte I/O over C file streams, translation of wrapper export
 * settings into mipl enums, sized frees of native buffers, vector storage allocation with an
 * overflow limit, and mapping of system error codes to condition numbers. The class keeps no state
 * of its own, and every method works only through the pointers passed to it.
 */
using System;
using NativeLayouts;

internal unsafe partial class Module1
{
	internal static unsafe bool AreSameNode(NodePointerHolder* self, NodePointerHolder* _Right)
	{
		// Two holders are the same node when their first 8 bytes, the stored node address, are
		// equal. Nothing beyond that word is compared.
		return *(long*)self == *(long*)_Right;
	}

	internal static unsafe NodeRefHolder* CopyNodeRef(NodeIteratorHolder* self, NodeRefHolder* result)
	{
		*(long*)result = *(long*)self;
		return result;
	}

	internal static unsafe void ReleaseNodeRef(NodeIteratorHolder* self)
	{
		DestroyNodeIterator(self);
	}

	internal static unsafe NodeRefHolder* InitNodeRef(NodeRefHolder* self, NodeHandle* node, NodeListHandle* list)
	{
		*(long*)self = (long)node;
		return self;
	}

	internal static unsafe CharBuffer* GetNodeHeader(NodePointerHolder* self)
	{
		// Adds 16 bytes to the stored node address. The result points inside the node rather than
		// at its start, so the stored pointer must be non-null.
		return (CharBuffer*)(*(long*)self + 16);
	}

	internal static unsafe NodePointerHolder* SetNodeLink(NodePointerHolder* self, NodeHandle* _Pnode, NodeListHandle* _Plist)
	{
		*(long*)self = (long)_Pnode;
		return self;
	}

	internal static unsafe NodeAllocatorBase* AsNodeIterator(NodeIteratorHolder* self)
	{
		return (NodeAllocatorBase*)self;
	}

	internal static unsafe NodeAllocatorBase* AsNodeBase(NodeAllocatorRef* self)
	{
		return (NodeAllocatorBase*)self;
	}

	internal static unsafe void DeallocateNode(NodeAllocatorBase* _Al, NodeHandle* _Ptr)
	{
		// Frees storage for exactly one node through the allocator, matching a single-node
		// allocation.
		DeallocateNodes(_Al, _Ptr, 1UL);
	}

	internal static unsafe void ReleaseNodePointer(NodeHandle** _Obj)
	{
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, Rows.__clr_placement_new_t tag)
	{
		// Placement form: no memory is allocated and size is ignored. The caller constructs into
		// the existing address, and the paired delete overload below does nothing.
		return _Where;
	}

	internal static unsafe void delete(void* pointer, void* place, Rows.__clr_placement_new_t tag)
	{
	}

	internal static unsafe bool ReadByte(sbyte* _Byte, _iobuf* _File)
	{
		// fgetc returns -1 at end of file or on error. In that case the output byte is left
		// untouched and false is returned.
		int _Meta = fgetc(_File);
		if (_Meta == -1)
		{
			return false;
		}
		*_Byte = (sbyte)_Meta;
		return true;
	}

	internal static unsafe bool WriteByte(sbyte _Byte, _iobuf* _File)
	{
		// fputc reports failure as -1, so any other return counts as a successful write.
		return fputc(_Byte, _File) != -1;
	}

	internal static unsafe bool UnreadByte(sbyte* _Byte, _iobuf* _File)
	{
		// Casting to byte first keeps a stored -1 from being passed as the end-of-file value:
		// sbyte -1 becomes 255, which ungetc can push back.
		return ungetc((byte)(*_Byte), _File) != -1;
	}

	internal static unsafe sbyte* GetCharData(ByteAllocatorHandle* self)
	{
		// Reads the first word of the handle as a char pointer; no length or terminator is
		// checked.
		return (sbyte*)*(long*)self;
	}

	internal static int NormalizeMeta(int _Meta)
	{
		// Maps the -1 end-of-file value to 0 and passes every other value through unchanged.
		return _Meta != -1 ? _Meta : 0;
	}

	internal static int ToUnsignedChar(sbyte _Ch)
	{
		// Widens through byte so negative chars become 128..255, e.g. -1 becomes 255 rather than
		// -1.
		return (byte)_Ch;
	}

	internal static sbyte ToSignedChar(int _Meta)
	{
		// Narrowing keeps only the low 8 bits, so 255 becomes -1 and 256 becomes 0.
		return (sbyte)_Meta;
	}

	internal static unsafe ByteAllocatorHandle* GetCharPointer(CharPointerHolder* self)
	{
		return (ByteAllocatorHandle*)*(long*)self;
	}

	internal static unsafe CharPointerHolder* PassThroughCharHolder(CharPointerHolder* _Arg)
	{
		return _Arg;
	}

	internal static unsafe sbyte* PassThroughCharPtr(sbyte* _Ptr)
	{
		return _Ptr;
	}

	internal static unsafe ValueHolder* PassThroughValue(ValueHolder* _Val)
	{
		return _Val;
	}

	internal static unsafe AllocatorHolder* PassThroughAllocator(AllocatorHolder* _Val)
	{
		return _Val;
	}

	internal static unsafe _Facet_base* TakeFacet(FacetHolder* self)
	{
		// Ownership-transfer read: the pointer is returned and the holder is zeroed, so the holder
		// no longer refers to the facet afterward.
		_Facet_base* result = (_Facet_base*)(*(long*)self);
		*(long*)self = 0;
		return result;
	}

	internal static unsafe ByteAllocatorHandle* GetPointerField(SizedBlock77* self)
	{
		return (ByteAllocatorHandle*)*(long*)self;
	}

	internal static unsafe ByteAllocator* AsByteAllocator(ByteAllocatorHandle* self)
	{
		return (ByteAllocator*)self;
	}

	internal static unsafe void NoOpConstructRange(ByteAllocatorHandle* self, sbyte* first, sbyte* last)
	{
	}

	internal static unsafe PairBase* AsPairBase(PairHolder* self)
	{
		return (PairBase*)self;
	}

	internal static unsafe ByteAllocator* AsByteAllocatorBase(ByteAllocatorPair* self)
	{
		return (ByteAllocator*)self;
	}

	internal static unsafe FacetHolder* AssignFacet(FacetHolder* self, _Facet_base* _Ptr)
	{
		*(long*)self = (long)_Ptr;
		return self;
	}

	internal static unsafe sbyte* GetPointerValue(sbyte** _Val)
	{
		return (sbyte*)*(long*)_Val;
	}

	internal static unsafe sbyte* PassThroughCharArg(sbyte* _Arg)
	{
		return _Arg;
	}

	internal static unsafe ByteAllocatorHandle* ReturnSelf(ByteAllocatorHandle* _Val)
	{
		return _Val;
	}

	internal static unsafe void DestroyCharRange(sbyte* _First, sbyte* _Last, ByteAllocator* _Al)
	{
	}

	internal static unsafe sbyte* LoadCharPointer(sbyte** _It)
	{
		return (sbyte*)*(long*)_It;
	}

	internal static unsafe void ResetStorage(ByteAllocatorHandle* _Obj)
	{
		TidyStorage(_Obj);
	}

	internal static unsafe _Facet_base* ExchangePointer(_Facet_base** _Val, void** _New_val)
	{
		// Returns the old pointer and stores the new one. The old facet is not released here; that
		// is left to the caller using the return value.
		_Facet_base* result = (_Facet_base*)(*(long*)_Val);
		*(long*)_Val = *(long*)_New_val;
		return result;
	}

	internal static unsafe void* DestroyAndFree(ByteAllocatorHandle* self, uint flags)
	{
		// Storage is tidied first, in every case. The object itself is freed only when bit 0 of
		// flags is set, as a 24-byte block.
		TidyStorage(self);
		if ((flags & 1) != 0)
		{
			delete(self, 24UL);
		}
		// self is returned even when it was just freed, so callers must treat the result only as
		// an address, not dereference it.
		return self;
	}

	internal static unsafe void NoOpRelease(NativeRecord14* self)
	{
	}

	internal static unsafe ulong GetMaxSize(ByteAllocatorHandle* self)
	{
		// Reports long.MaxValue as the size limit regardless of the handle's contents.
		return long.MaxValue;
	}

	internal static unsafe void ClearBuffer(ByteAllocatorHandle* self)
	{
		TidyStorage(self);
	}

	internal static unsafe ByteAllocator* AsByteAllocatorTrait(ByteAllocatorHandle* self)
	{
		return (ByteAllocator*)self;
	}

	internal static unsafe ByteAllocator* AsByteAllocatorPair(ByteAllocatorPair* self)
	{
		return (ByteAllocator*)self;
	}

	internal static unsafe PairHolder* InitPairFromPointer(PairHolder* self, _Zero_then_variadic_args_t tag, _Facet_base** source)
	{
		*(long*)self = *(long*)source;
		return self;
	}

	internal static unsafe sbyte* PassThroughCharValue(sbyte* _Val)
	{
		return _Val;
	}

	internal static unsafe _Facet_base** PassThroughFacetPtr(_Facet_base** _Arg)
	{
		return _Arg;
	}

	internal static unsafe sbyte* PassThroughCharArgs(sbyte* _Arg)
	{
		return _Arg;
	}

	internal static unsafe void AssignChar(ByteAllocator* allocator, sbyte* _Ptr, sbyte* value)
	{
		*_Ptr = *value;
	}

	internal static unsafe sbyte* CopyChar(sbyte* _Location, sbyte* value)
	{
		*_Location = *value;
		return _Location;
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, Lanes.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void delete(void* pointer, void* place, Lanes.__clr_placement_new_t tag)
	{
	}

	internal static unsafe IteratorHolder* ResetIterator(IteratorHolder* self)
	{
		// Resets in place and returns the same holder so the call can be chained.
		ResetIteratorCore(self);
		return self;
	}

	internal static unsafe mipl.ColorProfile* GetColorProfile(ProfileSource* self)
	{
		// Reads the stored profile pointer without checking it for null.
		return (mipl.ColorProfile*)*(long*)self;
	}

	internal static unsafe IteratorHolder* PassThroughIterator(IteratorHolder* _It)
	{
		return _It;
	}

	internal static unsafe bool IteratorsEqual(IteratorHolder* _Left, IteratorHolder* _Right)
	{
		// Delegates the comparison to CompareIterators; its meaning of equality applies unchanged.
		return CompareIterators(_Left, _Right);
	}

	internal static unsafe void NoOpDestroyRange(IteratorHolder* _First, IteratorHolder* _Last)
	{
	}

	internal static unsafe IteratorHolder* PassThroughIteratorArg(IteratorHolder* _Arg)
	{
		return _Arg;
	}

	internal static unsafe mipl.Blob* PassThroughBlob(mipl.Blob* _Arg)
	{
		return _Arg;
	}

	internal static unsafe mipl.ColorProfile* PassThroughProfile(mipl.ColorProfile* _Val)
	{
		return _Val;
	}

	internal static unsafe void DestroyProfile(mipl.ColorProfile* _Obj)
	{
		DestructProfile(_Obj);
	}

	internal static unsafe void* DestroyAndFreeProfile(mipl.ColorProfile* self, uint flags)
	{
		// Destructs first, then frees the 80-byte object only if bit 0 of flags is set. Without
		// that bit the memory stays with the caller.
		DestructProfile(self);
		if ((flags & 1) != 0)
		{
			delete(self, 80UL);
		}
		return self;
	}

	internal static unsafe void FreeHandle(HandleHolder* self)
	{
		ulong _Ptr = (ulong)(*(long*)self);
		// A zero pointer means nothing is held, so ReleaseHandle is skipped.
		if (_Ptr != 0)
		{
			ReleaseHandle(_Ptr);
		}
	}

	internal static unsafe ByteAllocator* PassThroughByte(ByteAllocator* _Arg)
	{
		return _Arg;
	}

	internal static unsafe void AssignProfileBlob(mipl.ColorProfile* _Obj, mipl.Blob* source)
	{
		ConstructProfile(_Obj, source);
	}

	internal static unsafe mipl.ColorProfile* ConstructProfileFromBlob(mipl.ColorProfile* _Location, mipl.Blob* source)
	{
		// Builds the profile from the blob at a caller-supplied address and returns what
		// ConstructProfile returns.
		return ConstructProfile(_Location, source);
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, Anchors.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe string ReadStringFromChars(char* _src, ulong _count)
	{
		// string's length is an int, so counts above int.MaxValue are rejected before the cast
		// could wrap to a negative length.
		if (_count > int.MaxValue)
		{
			throw new ArgumentOutOfRangeException("Size of string exceeds INT_MAX.");
		}
		// Copies _count UTF-16 chars starting at _src into a new managed string. A zero count
		// yields an empty string, and no terminator is needed.
		return new string(_src, 0, (int)_count);
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, Blocks.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void delete(void* pointer, void* place, Blocks.__clr_placement_new_t tag)
	{
	}

	internal static mipl.CompressionType ToCompressionType(MiplWrapper.ExportCompressionTypeEnum compression)
	{
		mipl.CompressionType result;
		// RLE and LZV map one-to-one. Any other wrapper value, including out-of-range numbers,
		// falls back to no compression.
		switch (compression)
		{
			case MiplWrapper.ExportCompressionTypeEnum.RLE:
				result = mipl.CompressionType.RLE;
				break;

			case MiplWrapper.ExportCompressionTypeEnum.LZV:
				result = mipl.CompressionType.LZV;
				break;

			default:
				result = mipl.CompressionType.None;
				break;
		}
		return result;
	}

	internal static mipl.ExportFileType ToExportFileType(MiplWrapper.ExportFileTypeEnum filetype)
	{
		mipl.ExportFileType result;
		switch (filetype)
		{
			case MiplWrapper.ExportFileTypeEnum.GIF:
				result = mipl.ExportFileType.GIF;
				break;

			case MiplWrapper.ExportFileTypeEnum.JPEG:
				result = mipl.ExportFileType.JPEG;
				break;

			case MiplWrapper.ExportFileTypeEnum.JPG:
				result = mipl.ExportFileType.JPG;
				break;

			case MiplWrapper.ExportFileTypeEnum.JP2:
				result = mipl.ExportFileType.JP2;
				break;

			case MiplWrapper.ExportFileTypeEnum.PDF:
				result = mipl.ExportFileType.PDF;
				break;

			case MiplWrapper.ExportFileTypeEnum.PNG:
				result = mipl.ExportFileType.PNG;
				break;

			case MiplWrapper.ExportFileTypeEnum.PSD:
				result = mipl.ExportFileType.PSD;
				break;

			case MiplWrapper.ExportFileTypeEnum.DNG:
				result = mipl.ExportFileType.DNG;
				break;

			// TIF, TIFF and any value not listed above all produce TIF, so the two TIFF spellings
			// become one mipl type.
			case MiplWrapper.ExportFileTypeEnum.TIF:
			case MiplWrapper.ExportFileTypeEnum.TIFF:
			default:
				result = mipl.ExportFileType.TIF;
				break;
		}
		return result;
	}

	internal static mipl.ResolutionUnits ToResolutionUnits(MiplWrapper.ResolutionUnitsEnum units)
	{
		mipl.ResolutionUnits result;
		switch (units)
		{
			case MiplWrapper.ResolutionUnitsEnum.DPI:
				result = mipl.ResolutionUnits.DPI;
				break;

			case MiplWrapper.ResolutionUnitsEnum.DPC:
				result = mipl.ResolutionUnits.DPC;
				break;

			// DPI doubles as the fallback, so unknown unit values are treated as dots per inch.
			default:
				result = mipl.ResolutionUnits.DPI;
				break;
		}
		return result;
	}

	internal static unsafe void DestroyVector(VectorHolder* self)
	{
		DestructVector(self);
	}

	internal static unsafe VectorAllocatorBase* AsVectorBase(VectorHolder* self)
	{
		return (VectorAllocatorBase*)self;
	}

	internal static unsafe VectorPointer* AllocateVectorStorage(VectorAllocatorBase* self, ulong _Count)
	{
		// 576460752303423487 equals ulong.MaxValue / 32, the largest count whose 32-byte-element
		// size still fits in a ulong. Larger counts stop here instead of letting the
		// multiplication wrap.
		if (_Count > 576460752303423487u)
		{
			ThrowBadArrayLength();
		}
		ulong nbytes = _Count * 32;
		// Three size tiers: 0 bytes returns null, under 4096 bytes uses @new, and 4096 or more
		// uses AllocateLarge. For example, a count of 100 gives 3200 bytes via @new, and 128 gives
		// 4096 via AllocateLarge.
		return (VectorPointer*)(nbytes >= 4096 ? AllocateLarge(nbytes) : nbytes != 0 ? @new(nbytes) : null);
	}

	internal static unsafe VectorAllocatorBase* AsVectorAllocator(VectorAllocatorRef* self)
	{
		return (VectorAllocatorBase*)self;
	}

	internal static unsafe mipl.VectorItem* GetVectorBegin(VectorRange* self)
	{
		return (mipl.VectorItem*)*(long*)self;
	}

	internal static unsafe mipl.VectorEntry* GetVectorEnd(VectorEndHolder* self)
	{
		return (mipl.VectorEntry*)*(long*)self;
	}

	internal static unsafe SkHolder* PassThroughSk(SkHolder* _Arg)
	{
		return _Arg;
	}

	internal static unsafe void CopyVectorPointer(VectorPointer** _Obj, VectorPointer** source)
	{
		*(long*)_Obj = *(long*)source;
	}

	internal static unsafe void DeallocateVectorStorage(VectorAllocatorBase* _Al, VectorPointer* _Ptr)
	{
		// Frees one allocation unit through the allocator, passing a count of 1.
		DeallocateVector(_Al, _Ptr, 1UL);
	}

	internal static unsafe void SwapProfilePointers(mipl.ColorProfile** _Left, mipl.ColorProfile** _Right)
	{
		// Swaps the two profile pointers through a temporary; the profiles themselves are neither
		// copied nor touched.
		mipl.ColorProfile* _Tmp = (mipl.ColorProfile*)*(long*)_Left;
		*(long*)_Left = *(long*)_Right;
		*(long*)_Right = (long)_Tmp;
	}

	internal static unsafe ulong GetVectorMaxSize(VectorHolder* self)
	{
		// The same per-element limit as in AllocateVectorStorage, so a size check here agrees with
		// the allocation check.
		return 576460752303423487u;
	}

	internal static unsafe VectorAllocatorBase* PassThroughVectorAllocator(VectorAllocatorBase* self)
	{
		return self;
	}

	internal static unsafe mipl.VectorEntry* GetBsrPointer(SizedBlock65* self)
	{
		return (mipl.VectorEntry*)*(long*)self;
	}

	internal static unsafe VectorAllocatorBase* AsVectorTraits(VectorHolder* self)
	{
		return (VectorAllocatorBase*)self;
	}

	internal static unsafe ulong GetVectorMaxCount(VectorAllocatorBase* allocator)
	{
		return 576460752303423487u;
	}

	internal static unsafe VectorAllocatorBase* AsVectorAllocatorTrait(VectorAllocatorRef* self)
	{
		return (VectorAllocatorBase*)self;
	}

	internal static unsafe VectorPointer** PassThroughVectorPtr(VectorPointer** _Val)
	{
		return _Val;
	}

	internal static unsafe VectorPointer** PassThroughVectorArg(VectorPointer** _Arg)
	{
		return _Arg;
	}

	internal static unsafe VectorPointer** AssignVectorPointer(VectorPointer** _Location, VectorPointer** source)
	{
		*(long*)_Location = *(long*)source;
		return _Location;
	}

	internal static unsafe void NoOpDestroyVectorPtr(VectorPointer** _Obj)
	{
	}

	internal static unsafe mipl.ColorProfile** PassThroughProfilePtr(mipl.ColorProfile** _Arg)
	{
		return _Arg;
	}

	internal static unsafe void CopyVectorPointerValue(VectorPointer** _Obj, VectorPointer** source)
	{
		*(long*)_Obj = *(long*)source;
	}

	internal static unsafe VectorRange* PassThroughRu(VectorRange* _Val)
	{
		return _Val;
	}

	internal static unsafe VectorPointer** PassThroughVectorPtrArg(VectorPointer** _Arg)
	{
		return _Arg;
	}

	internal static unsafe VectorPointer** StoreVectorPointer(VectorPointer** _Location, VectorPointer** source)
	{
		*(long*)_Location = *(long*)source;
		return _Location;
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, Paths.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void delete(void* pointer, void* place, Paths.__clr_placement_new_t tag)
	{
	}

	internal static unsafe PathBase* AsPathBase(NativeLayouts.filesystem.PathHolder* self)
	{
		return (PathBase*)self;
	}

	internal static unsafe bool HasPointerValue(OptionalPointerHolder* self)
	{
		// True when the stored pointer word is non-zero; the pointed-to value is not inspected.
		byte result = (byte)(((*(long*)self == 0) ? 0 : 1));
		return result != 0;
	}

	internal static unsafe CharBuffer* GetOptionalIntPointer(OptionalPointerHolder* self)
	{
		return (CharBuffer*)*(long*)self;
	}

	internal static unsafe bool HasIntPointer(IntPointerHolder* self)
	{
		byte result = (byte)((*(long*)self == 0) ? 0 : 1);
		return result != 0;
	}

	internal static unsafe int* GetIntPointer(IntPointerHolder* self)
	{
		return (int*)*(long*)self;
	}

	internal static unsafe void FreeIntPointer(IntPointerHolder* self)
	{
		// Frees the 4-byte int block when present; a zero pointer is left alone. The holder keeps
		// its old value afterward.
		ulong _Ptr = (ulong)(*(long*)self);
		if (_Ptr != 0)
		{
			delete((void*)_Ptr, 4UL);
		}
	}

	internal static unsafe bool HasDoublePointer(DoublePointerHolder* self)
	{
		byte result = (byte)(((*(long*)self == 0) ? 0 : 1));
		return result != 0;
	}

	internal static unsafe double* GetDoublePointer(DoublePointerHolder* self)
	{
		return (double*)*(long*)self;
	}

	internal static unsafe void FreeDoublePointer(DoublePointerHolder* self)
	{
		// Same pattern as FreeIntPointer, with an 8-byte block for a double.
		ulong _Ptr = (ulong)(*(long*)self);
		if (_Ptr != 0)
		{
			delete((void*)_Ptr, 8UL);
		}
	}

	internal static unsafe GwrBase* AsGwrBase(GwrHolder* self)
	{
		return (GwrBase*)self;
	}

	internal static unsafe IntDeleterBase* AsIntDeleterBase(IntDeleterHolder* self)
	{
		return (IntDeleterBase*)self;
	}

	internal static unsafe void DeleteIntBuffer(IntDeleterBase* self, int* _Ptr)
	{
		// Sized delete of a single int; the deleter base itself carries no state that is used.
		delete(_Ptr, 4UL);
	}

	internal static unsafe DoubleDeleterBase* AsDoubleDeleterBase(DoubleDeleterHolder* self)
	{
		return (DoubleDeleterBase*)self;
	}

	internal static unsafe void DeleteDoubleBuffer(DoubleDeleterBase* self, double* _Ptr)
	{
		delete(_Ptr, 8UL);
	}

	internal static unsafe bool IsNullPointer(NullPointerHolder* _Left, void* nullValue)
	{
		// Tests the stored word against zero. The nullValue argument is ignored.
		byte result = (byte)((*(long*)_Left == 0) ? 1 : 0);
		return result != 0;
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, Markers.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void delete(void* pointer, void* place, Markers.__clr_placement_new_t tag)
	{
	}

	internal static unsafe VlHolder* PassThroughVl(VlHolder* _Arg)
	{
		return _Arg;
	}

	internal static unsafe bool IsNullImageProvider(ImageProviderHolder* _Left, void* nullValue)
	{
		byte result = (byte)((*(long*)_Left == 0) ? 1 : 0);
		return result != 0;
	}

	internal static unsafe mipl.ImageProvider* GetImageProvider(ImageProviderHolder* self)
	{
		// Returns the stored provider pointer as is; check IsNullImageProvider first if null is
		// possible.
		return (mipl.ImageProvider*)*(long*)self;
	}

	internal static unsafe mipl.ImageProvider* GetImageProviderFromHolder(SizedBlock43* self)
	{
		return (mipl.ImageProvider*)*(long*)self;
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, Bounds.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void delete(void* pointer, void* place, Bounds.__clr_placement_new_t tag)
	{
	}

	internal static unsafe sbyte* GetSourceFile(boost.source_location* self)
	{
		// The first word of the source location is read as the file-name char pointer.
		return (sbyte*)*(long*)self;
	}

	internal static unsafe boost.CStringMessage* InitFromCString(boost.CStringMessage* self, sbyte* other)
	{
		*(long*)self = (long)other;
		return self;
	}

	internal static unsafe boost.CStringMessageAlt* InitFromCStringAlt(boost.CStringMessageAlt* self, sbyte* other)
	{
		*(long*)self = (long)other;
		return self;
	}

	internal static unsafe boost.IntHolder* InitFromInt(boost.IntHolder* self, int other)
	{
		*(int*)self = other;
		return self;
	}

	internal static unsafe boost.ErrnoHolder* InitFromErrno(boost.ErrnoHolder* self, int other)
	{
		*(int*)self = other;
		return self;
	}

	internal static unsafe boost.optional_ns.in_place_init_t* PassThroughInPlaceInit(boost.optional_ns.in_place_init_t* self, boost.optional_ns.in_place_init_t.init_tag tag)
	{
		return self;
	}

	internal static unsafe boost.optional_ns.in_place_init_if_t* PassThroughInPlaceInitIf(boost.optional_ns.in_place_init_if_t* self, boost.optional_ns.in_place_init_if_t.init_tag tag)
	{
		return self;
	}

	internal static unsafe void DismissGuard(boost.multi_index.detail.scope_guard_impl_base* self)
	{
		*(sbyte*)self = 1;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal static unsafe boost.multi_index.detail.scope_guard_impl_base* MoveGuard(boost.multi_index.detail.scope_guard_impl_base* self, boost.multi_index.detail.scope_guard_impl_base* other)
	{
		*(sbyte*)self = *(sbyte*)other;
		*(sbyte*)other = 1;
		return self;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal static unsafe boost.multi_index.detail.unbounded_helper* PassThroughUnboundedHelper(boost.multi_index.detail.unbounded_helper* self, boost.multi_index.detail.unbounded_helper* other)
	{
		return self;
	}

	internal static unsafe void ReleaseAtomicRef(AtomicHolder* self)
	{
		// Adds 1 to the counter at the holder's start with relaxed ordering, which gives atomicity
		// but no ordering against other memory accesses.
		AtomicAdd((AtomicRef*)self, 1, memory_order.memory_order_relaxed);
	}

	internal static unsafe bool HasErrorCode(boost.system.error_category* self, int ev)
	{
		// Any non-zero value counts as an error; the category is not consulted.
		bool result = ev != 0;
		return result;
	}

	internal static unsafe boost.system.detail.generic_value_tag* InitGenericValue(boost.system.detail.generic_value_tag* self, int v)
	{
		*(int*)self = v;
		return self;
	}

	internal static ushort PackSubcategoryCode(ushort p, ushort s)
	{
		ushort v;
		// The sub-code goes in bits 10 and up and p in the low bits. For p=3, s=2: (2<<10)|3 =
		// 2051. Bits of s above bit 5 are lost in the ushort cast, and p values of 1024 or more
		// share bits with s.
		v = (ushort)((s << 10) | p);
		return v;
	}

	internal static uint GetZeroCode()
	{
		return 0;
	}

	internal static unsafe void FreeLocalMemory(boost.system.detail.local_free* self)
	{
		// Passes the stored address to LocalFree; the holder is not cleared afterward.
		LocalFree(*(long*)self);
	}

	internal static unsafe sbyte* GetSystemErrorMessage(int ev, sbyte* buffer, ulong len)
	{
		return FormatSystemMessage(ev, buffer, len);
	}

	internal static int MapErrorCondition(int ev)
	{
		// For negative codes whose bits 16 to 28 equal 0x0007, only the low 16 bits are kept. For
		// example, 0x80070005 becomes 5, which then maps to 13 below.
		if (ev < 0 && (ev & 0x1FFF0000) == 0x70000)
		{
			ev &= 0xFFFF;
		}

		// Several source codes can share one result. Unlisted codes return -1, so callers can tell
		// that no mapping exists.
		switch (ev)
		{
			case 0:
				return 0;

			case 1:
				return 40;

			case 2:
			case 3:
			case 53:
			case 67:
			case 123:
				return 2;

			case 4:
			case 10024:
				return 24;

			case 5:
			case 12:
			case 16:
			case 19:
			case 32:
			case 82:
			case 998:
			case 10013:
				return 13;

			case 6:
			case 87:
			case 131:
			case 267:
			case 4393:
			case 10022:
				return 22;

			case 8:
			case 14:
				return 12;

			case 15:
			case 20:
			case 55:
				return 19;

			case 17:
				return 18;

			case 21:
			case 1237:
				return 11;

			case 25:
			case 29:
			case 30:
			case 110:
			case 1011:
			case 1012:
			case 1013:
				return 5;

			case 33:
			case 212:
				return 39;

			case 39:
			case 112:
				return 28;

			case 50:
				return 129;

			case 80:
			case 183:
				return 17;

			case 109:
				return 32;

			case 111:
			case 206:
			case 10063:
				return 38;

			case 121:
			case 258:
			case 1460:
			case 10060:
				return 138;

			case 142:
			case 170:
			case 2401:
			case 2404:
				return 16;

			case 145:
				return 41;

			case 995:
				return 105;

			case 1236:
			case 10053:
				return 106;

			case 10004:
				return 4;

			case 10009:
				return 9;

			case 10014:
				return 14;

			case 10035:
				return 140;

			case 10036:
				return 112;

			case 10037:
				return 103;

			case 10038:
				return 128;

			case 10039:
				return 109;

			case 10040:
				return 115;

			case 10041:
				return 136;

			case 10042:
				return 123;

			case 10043:
				return 135;

			case 10045:
				return 130;

			case 10047:
				return 102;

			case 10048:
				return 100;

			case 10049:
				return 101;

			case 10050:
				return 116;

			case 10051:
				return 118;

			case 10052:
				return 117;

			case 10054:
				return 108;

			case 10055:
				return 119;

			case 10056:
				return 113;

			case 10057:
				return 126;

			case 10061:
				return 107;

			case 10065:
				return 110;

			default:
				return -1;
		}
	}

	internal static unsafe sbyte* GetCategoryErrorMessage(boost.system.detail.system_error_category* self, int ev, sbyte* buffer, ulong len)
	{
		return FormatSystemMessage(ev, buffer, len);
	}

	internal static unsafe bool IsEquivalentToCondition(boost.system.error_category* self, boost.system.error_code* code, int condition)
	{
		// The check is delegated, with the category passed last as EquivalentCode expects.
		return EquivalentCode(code, condition, self);
	}

	internal static unsafe boost.asio.detail.noncopyable* PassThroughNoncopyable(boost.asio.detail.noncopyable* self)
	{
		return self;
	}

	internal static unsafe void NoOpNoncopyable(boost.asio.detail.noncopyable* self)
	{
	}

	internal static unsafe boost.asio.execution_context.ExecutionContextId* PassThroughExecutionId(boost.asio.execution_context.ExecutionContextId* self)
	{
		return self;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal static unsafe boost.asio.execution.detail.shared_target_executor* CopySharedExecutor(boost.asio.execution.detail.shared_target_executor* self, boost.asio.execution.detail.shared_target_executor* other)
	{
		long _Ptr = *(long*)other;
		*(long*)self = _Ptr;
		// A null source copies as null without touching any counter. Otherwise the shared count
		// stored 8 bytes into the target is raised by one with relaxed ordering.
		if (_Ptr != 0)
		{
			AtomicAdd((AtomicRef*)(_Ptr + 8), 1, memory_order.memory_order_relaxed);
		}
		return self;
	}

	internal static unsafe CharBuffer* AppendChar(CharBuffer* self, sbyte ch)
	{
		// Appends the char and returns the same buffer so appends can be chained.
		PushBack(self, ch);
		return self;
	}
}
