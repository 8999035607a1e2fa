/*
 * Static helpers work on native memory through raw pointers and serve the wrapper's variant
 * visitors and single-owner pointer holders. Each visitor callback returns its operand when the
 * held alternative already has the requested result type, and null for every other alternative, so
 * the returned pointer alone shows whether the types matched. Holder helpers treat the first
 * pointer-sized slot of a holder as the stored pointer: getters read it, null checks test it, and
 * the move, reset and release helpers rewrite it and free any earlier block through ajuh.
 * Placement-new overloads return the address they are given. Copy helpers pass a size and two
 * buffers on to native copy routines.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using boost.detail.variant;
using mipl;
using NativeLayouts;

#pragma warning disable CS0252, CS0253, CS1718, CS8073, CA1416

internal partial class Module1
{
/// <summary>
/// Returns null for this alternative, so asking for geometry from an AuxHandle operand gives no
/// result.
/// </summary>
internal static unsafe CharBuffer* VisitAuxAsGeometry(fam* visitor, AuxHandle* operand, int unused)
{
  return null;
}

/// <summary>
/// A CloneGeometry operand gives null for a geometry request, like the AuxHandle case.
/// </summary>
internal static unsafe CharBuffer* VisitCloneAsGeometry(fam* visitor, CloneGeometry* operand, int unused)
{
  return null;
}

/// <summary>
/// This is the only fal callback here that returns a value; it hands back the FloatVector operand
/// unchanged, and the other five fal alternatives return null.
/// </summary>
internal static unsafe FloatVector* PassThroughFloats(fal* visitor, FloatVector* operand, int unused)
{
  return operand;
}

internal static unsafe FloatVector* VisitGeometryAsFloats(fal* visitor, CharBuffer* operand, int unused)
{
  return null;
}

internal static unsafe FloatVector* VisitAuvAsFloats(fal* visitor, AuVector* operand, int unused)
{
  return null;
}

internal static unsafe FloatVector* VisitAuwAsFloats(fal* visitor, AuwHandle* operand, int unused)
{
  return null;
}

internal static unsafe FloatVector* VisitAuxAsFloats(fal* visitor, AuxHandle* operand, int unused)
{
  return null;
}

internal static unsafe FloatVector* VisitCloneAsFloats(fal* visitor, CloneGeometry* operand, int unused)
{
  return null;
}

/// <summary>
/// The fak callbacks follow the same rule: only PassThroughAuv returns its operand, and the other
/// five return null.
/// </summary>
internal static unsafe AuVector* VisitFloatsAsAuv(fak* visitor, FloatVector* operand, int unused)
{
  return null;
}

internal static unsafe AuVector* VisitGeometryAsAuv(fak* visitor, CharBuffer* operand, int unused)
{
  return null;
}

/// <summary>
/// This is the matching fak case, so the AuVector operand is returned as is, with no copy.
/// </summary>
internal static unsafe AuVector* PassThroughAuv(fak* visitor, AuVector* operand, int unused)
{
  return operand;
}

internal static unsafe AuVector* VisitAuwAsAuv(fak* visitor, AuwHandle* operand, int unused)
{
  return null;
}

internal static unsafe AuVector* VisitAuxAsAuv(fak* visitor, AuxHandle* operand, int unused)
{
  return null;
}

internal static unsafe AuVector* VisitCloneAsAuv(fak* visitor, CloneGeometry* operand, int unused)
{
  return null;
}

/// <summary>
/// The unary forms drop the trailing int and return the operand whenever the held type equals the
/// requested type.
/// </summary>
internal static unsafe AuVector* PassThroughAuvUnary(faj* visitor, AuVector* operand)
{
  return operand;
}

internal static unsafe FloatVector* PassThroughFloatsUnary(fai* visitor, FloatVector* operand)
{
  return operand;
}

internal static unsafe CharBuffer* PassThroughGeometry(fah* visitor, CharBuffer* operand)
{
  return operand;
}

/// <summary>
/// Converting geometry from any other alternative gives null, so among the fah callbacks only a
/// CharBuffer operand, via PassThroughGeometry, yields a pointer.
/// </summary>
internal static unsafe CharBuffer* GeometryFromFloats(fah* visitor, FloatVector* operand)
{
  return null;
}

internal static unsafe CharBuffer* GeometryFromAuv(fah* visitor, AuVector* operand)
{
  return null;
}

internal static unsafe CharBuffer* GeometryFromAuw(fah* visitor, AuwHandle* operand)
{
  return null;
}

internal static unsafe CharBuffer* GeometryFromAux(fah* visitor, AuxHandle* operand)
{
  return null;
}

internal static unsafe CharBuffer* GeometryFromClone(fah* visitor, CloneGeometry* operand)
{
  return null;
}

/// <summary>
/// Of the fai callbacks, only PassThroughFloatsUnary returns a pointer; each conversion from
/// another alternative returns null.
/// </summary>
internal static unsafe FloatVector* FloatsFromGeometry(fai* visitor, CharBuffer* operand)
{
  return null;
}

internal static unsafe FloatVector* FloatsFromAuv(fai* visitor, AuVector* operand)
{
  return null;
}

internal static unsafe FloatVector* FloatsFromAuw(fai* visitor, AuwHandle* operand)
{
  return null;
}

internal static unsafe FloatVector* FloatsFromAux(fai* visitor, AuxHandle* operand)
{
  return null;
}

internal static unsafe FloatVector* FloatsFromClone(fai* visitor, CloneGeometry* operand)
{
  return null;
}

/// <summary>
/// Of the faj callbacks, only PassThroughAuvUnary returns a pointer; each conversion into AuVector
/// returns null.
/// </summary>
internal static unsafe AuVector* AuvFromFloats(faj* visitor, FloatVector* operand)
{
  return null;
}

internal static unsafe AuVector* AuvFromGeometry(faj* visitor, CharBuffer* operand)
{
  return null;
}

internal static unsafe AuVector* AuvFromAuw(faj* visitor, AuwHandle* operand)
{
  return null;
}

internal static unsafe AuVector* AuvFromAux(faj* visitor, AuxHandle* operand)
{
  return null;
}

internal static unsafe AuVector* AuvFromClone(faj* visitor, CloneGeometry* operand)
{
  return null;
}

/// <summary>
/// The identity helpers return their argument without dereferencing it, so a null argument passes
/// straight through.
/// </summary>
internal static unsafe AuVector* IdentityAuv(AuVector* o)
{
  return o;
}

internal static unsafe FloatVector* IdentityFloats(FloatVector* o)
{
  return o;
}

internal static unsafe CharBuffer* IdentityGeometry(CharBuffer* o)
{
  return o;
}

/// <summary>
/// Allocates no memory; the object is built at _Where, which is returned unchanged. The size is
/// ignored, and the tag type only picks this overload among the otherwise identical ones.
/// </summary>
internal static unsafe void* PlacementNew(ulong size, void* _Where, Ranges.__clr_placement_new_t tag)
{
  return _Where;
}

/// <summary>
/// This delete matches the placement form and does nothing; the storage at place is neither freed
/// nor read.
/// </summary>
internal static unsafe void delete(void* pointer, void* place, Ranges.__clr_placement_new_t tag)
{
}

/// <summary>
/// Tests the types in a fixed order and returns the first match. A null, or any other type, fails
/// every `is` test and maps to Empty. For example, List&lt;float&gt; gives ArrayReal, while
/// List&lt;double&gt; gives Empty because the generic argument must match exactly.
/// </summary>
internal static MiplWrapper.OptionalDataEnum GetOptionalDataKind(object data)
{
  if (data is List<float>)
    return MiplWrapper.OptionalDataEnum.ArrayReal;
  if (data is string)
    return MiplWrapper.OptionalDataEnum.String;
  if (data is List<Tuple<string, Dictionary<string, float>>>)
    return MiplWrapper.OptionalDataEnum.ArrayParameter;
  return MiplWrapper.OptionalDataEnum.Empty;
}

/// <summary>
/// Passes the vector and the value to aghm and returns the pointer that aghm produces.
/// </summary>
internal static unsafe float* FloatVectorFind(FloatVector* vector, float* value)
{
  return aghm(vector, value);
}

internal static unsafe avv* AuvFind(AuVector* vector, avv* value)
{
  return aghq(vector, value);
}

/// <summary>
/// Reads the Parameter pointer stored in the holder's first slot; a null stored pointer is returned
/// as is.
/// </summary>
internal static unsafe Parameter* GetParameterPointer(vg* holder)
{
  return *(Parameter**)holder;
}

internal static unsafe abm* IdentityAbm(abm* value)
{
  return value;
}

internal static unsafe avo* IdentityAvo2(avo* value)
{
  return value;
}

internal static unsafe sbyte** IdentitySbytePtrPtr(sbyte** _Arg)
{
  return _Arg;
}

internal static unsafe eyy* IdentityEyy(eyy* _Arg)
{
  return _Arg;
}

internal static unsafe tb* IdentityTb(tb* _Arg)
{
  return _Arg;
}

internal static unsafe adf* IdentityAdf(adf* _Arg)
{
  return _Arg;
}

/// <summary>
/// Writes value into the first slot of self and returns self. The allocator is not read, and
/// whatever the slot held before is overwritten without being released.
/// </summary>
internal static unsafe ezm* AssignEzm(ezm* self, ami* value, adw* allocator)
{
  *(ami**)self = value;
  return self;
}

internal static unsafe ezn* AssignEzn(ezn* self, ami* value, adw* allocator)
{
  *(ami**)self = value;
  return self;
}

/// <summary>
/// Copies operand into dest through aspc and then returns the constant 2, which does not depend on
/// the copy.
/// </summary>
internal static unsafe int CopyAuvToDest(void* dest, AuVector* operand)
{
  aspc((AuVector*)dest, operand);
  return 2;
}

/// <summary>
/// Copies through asng and returns 0, where CopyAuvToDest returns 2.
/// </summary>
internal static unsafe int CopyFloatsToDest(void* dest, FloatVector* operand)
{
  asng((FloatVector*)dest, operand);
  return 0;
}

internal static unsafe adx* IdentityAdx2(adx* value)
{
  return value;
}

/// <summary>
/// The method body is empty, so neither the vector nor the pointer range is read or changed.
/// </summary>
internal static unsafe void AuvRangeOp(AuVector* vector, avv* first, avv* last)
{
}

internal static unsafe void FloatsRangeOp(FloatVector* vector, float* first, float* last)
{
}

/// <summary>
/// Copies the float that value points to into _Obj; both pointers must be valid.
/// </summary>
internal static unsafe void AssignFloat3(float* _Obj, float* value)
{
  *_Obj = *value;
}

/// <summary>
/// The allocator argument is not read; only the float at _Ptr is overwritten.
/// </summary>
internal static unsafe void AssignFloatAt2(abm* allocator, float* _Ptr, float* value)
{
  *_Ptr = *value;
}

/// <summary>
/// Dereferences the iterator slot to get the element pointer it currently holds.
/// </summary>
internal static unsafe float* FloatIteratorDeref(float** _It)
{
  return *_It;
}

internal static unsafe avv* AvvIteratorDeref(avv** _It)
{
  return *_It;
}

/// <summary>
/// Reinterprets self as axh and hands it to zos.
/// </summary>
internal static unsafe void ReleaseFac(fac* self)
{
  zos((axh*)self);
}

/// <summary>
/// Returns a fixed constant that is the same value MaxSizeAdx returns; self is not read.
/// </summary>
internal static unsafe ulong MaxSizeVh(vh* self)
{
  return 256204778801521550ul;
}

internal static unsafe ulong MaxSizeAdx(adx* allocator)
{
  return 256204778801521550ul;
}

internal static unsafe float* IdentityFloatPtr(float* _Arg)
{
  return _Arg;
}

internal static unsafe float* IdentityFloatValue(float* _Val)
{
  return _Val;
}

/// <summary>
/// Writes the float and returns the location written, so the result can serve directly as a
/// destination in a later call.
/// </summary>
internal static unsafe float* AssignFloatReturn(float* _Location, float* value)
{
  *_Location = *value;
  return _Location;
}

/// <summary>
/// Only the pointer type changes: the same address comes back typed as CharBuffer, and no data is
/// converted.
/// </summary>
internal static unsafe CharBuffer* CastAuuToGeometry(auu* _Val)
{
  return (CharBuffer*)_Val;
}

internal static unsafe ezm* IdentityEzm(ezm* _Arg)
{
  return _Arg;
}

internal static unsafe bool* IdentityBoolPtr2(bool* _Arg)
{
  return _Arg;
}

internal static unsafe avv* IdentityAvv(avv* _Arg)
{
  return _Arg;
}

internal static unsafe ami** IdentityAmiPtrPtr(ami** _Arg)
{
  return _Arg;
}

internal static unsafe avv* IdentityAvvPtr2(avv* _Arg)
{
  return _Arg;
}

/// <summary>
/// Copies value into _Ptr through aspn and discards aspn's result, whereas AssignAvvReturn returns
/// it. The allocator is not read.
/// </summary>
internal static unsafe void ConstructAvvRange(avo* allocator, avv* _Ptr, avv* value)
{
  aspn(_Ptr, value);
}

internal static unsafe avv* AssignAvvReturn(avv* _Location, avv* value)
{
  return aspn(_Location, value);
}

internal static unsafe void* PlacementNew(ulong size, void* _Where, Edges.__clr_placement_new_t tag)
{
  return _Where;
}

internal static unsafe void delete(void* pointer, void* place, Edges.__clr_placement_new_t tag)
{
}

/// <summary>
/// Returns the pointer stored in the holder's first slot, read as a Parameter pointer.
/// </summary>
internal static unsafe Parameter* GetEkzPointer(SizedBlock52* holder)
{
  return *(Parameter**)holder;
}

internal static unsafe ejx* IdentityEjx(ejx* _Arg)
{
  return _Arg;
}

internal static unsafe Parameter* IdentityParameter(Parameter* _Val)
{
  return _Val;
}

/// <summary>
/// Hands _Obj to ajtx; no other cleanup happens here.
/// </summary>
internal static unsafe void DestroyParameter(Parameter* _Obj)
{
  ajtx(_Obj);
}

/// <summary>
/// Passes the destination and the source Parameter to ajty in that order.
/// </summary>
internal static unsafe void MoveParameter(Parameter* _Obj, Parameter* value)
{
  ajty(_Obj, value);
}

internal static unsafe void* PlacementNew(ulong size, void* _Where, bw.__clr_placement_new_t tag)
{
  return _Where;
}

internal static unsafe void delete(void* pointer, void* place, bw.__clr_placement_new_t tag)
{
}

/// <summary>
/// Steps _Pos bytes from the base pointer in the first slot of self. With a base of 0x1000 and _Pos
/// 5, the result is 0x1005. _Pos is not compared with any length, so the caller must keep it in
/// range.
/// </summary>
internal static unsafe byte* ByteAtIndex(yv* self, ulong _Pos)
{
  return *(byte**)self + _Pos;
}

/// <summary>
/// Delegates to agpl with self and the byte pointer.
/// </summary>
internal static unsafe void SetByteValue(yv* self, byte* _Val)
{
  agpl(self, _Val);
}

internal static unsafe NativeRecord* GetBixFromTa(SizedBlock58* holder)
{
  return *(NativeRecord**)holder;
}

internal static unsafe MaskImage* GetMaskFromBhs(bhs* holder)
{
  return *(MaskImage**)holder;
}

internal static unsafe MaskImage* GetMaskFromEkg(ekg* holder)
{
  return *(MaskImage**)holder;
}

/// <summary>
/// Returns true only when the first pointer slot of _Left is null; the second argument is never
/// read. U1 marshaling returns the bool as a single byte.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool IsSzEmpty(NativeBuffer* _Left, void* unused)
{
  return *(void**)_Left == null;
}

internal static unsafe MaskImage* GetMaskFromBif(SizedBlock50* holder)
{
  return *(MaskImage**)holder;
}

internal static unsafe byte* IdentityBytePtr(byte* _Arg)
{
  return _Arg;
}

internal static unsafe MaskImage* IdentityMaskImage(MaskImage* _Val)
{
  return _Val;
}

internal static unsafe void AssignByte2(byte* _Obj, byte* value)
{
  *_Obj = *value;
}

internal static unsafe void AssignByteAt(yx* allocator, byte* _Ptr, byte* value)
{
  *_Ptr = *value;
}

internal static unsafe byte* IdentityByteValue(byte* _Val)
{
  return _Val;
}

/// <summary>
/// Writes the byte and returns the written location.
/// </summary>
internal static unsafe byte* AssignByteReturn(byte* _Location, byte* value)
{
  *_Location = *value;
  return _Location;
}

internal static unsafe void* PlacementNew(ulong size, void* _Where, Buffers.__clr_placement_new_t tag)
{
  return _Where;
}

internal static unsafe void delete(void* pointer, void* place, Buffers.__clr_placement_new_t tag)
{
}

/// <summary>
/// Returns the owned block pointer without transferring ownership.
/// </summary>
internal static unsafe ScalarBlock* GetBclFromFkb(fkb* holder)
{
  return *(ScalarBlock**)holder;
}

/// <summary>
/// Frees the block through ajuh only when one is present. The slot is not cleared afterwards, so
/// the holder must not be released or read again.
/// </summary>
internal static unsafe void ReleaseFkb(fkb* holder)
{
  void* pointer = *(void**)holder;
  if (pointer != null)
  {
    ajuh(pointer);
  }
}

internal static unsafe fkc* GetFkcFromBsq(SizedBlock64* holder)
{
  return *(fkc**)holder;
}

internal static unsafe fkd* GetFkdFromFke(SizedBlock63* holder)
{
  return *(fkd**)holder;
}

internal static unsafe fkf* GetFkfFromFkg(SizedBlock67* holder)
{
  return *(fkf**)holder;
}

/// <summary>
/// Reinterprets the holder address as fko; no data moves.
/// </summary>
internal static unsafe fko* CastFkn(fkn* holder)
{
  return (fko*)holder;
}

internal static unsafe fkd* GetFkdFromBhi(bhi* holder)
{
  return *(fkd**)holder;
}

internal static unsafe NativeRecord* GetBixFromWf(wf* holder)
{
  return *(NativeRecord**)holder;
}

/// <summary>
/// Gets the byte count of the source record from ajuz and resolves the destination buffer with
/// astn. It then has akkc copy from astt's view of the source. If ajuz reports 64, akkc receives 64
/// as the size.
/// </summary>
internal static unsafe void CopyWfToSk(wf* src, SkHolder* dst)
{
  ulong size = ajuz(*(NativeRecord**)src);
  RecordLayout* target = astn(*(void**)dst);
  akkc(astt(*(NativeRecord**)src), target, size);
}

internal static unsafe fkf* GetFkfFromBhk(bhk* holder)
{
  return *(fkf**)holder;
}

/// <summary>
/// Follows the same pattern as CopyWfToSk: akju gives the size, ajuq resolves the target, and akkd
/// copies from akjv's view of the source.
/// </summary>
internal static unsafe void CopyBhkToBhj(bhk* src, bhj* dst)
{
  ulong size = akju(*(fkf**)src);
  Bgra32Pixels* target = ajuq(*(void**)dst);
  akkd(akjv(*(fkf**)src), target, size);
}

/// <summary>
/// Clears the stored pointer without freeing it; the second argument is not read.
/// </summary>
internal static unsafe fkb* ResetFkb(fkb* holder, void* unused)
{
  *(ScalarBlock**)holder = null;
  return holder;
}

/// <summary>
/// Takes the block from _Right and clears _Right, then installs the block in holder. The holder's
/// previous block is freed only after that, so holder never points at freed memory. Assigning a
/// holder to itself leaves it unchanged.
/// </summary>
internal static unsafe fkb* MoveAssignFkb(fkb* holder, fkb* _Right)
{
  if (holder != _Right)
  {
    ScalarBlock* moved = *(ScalarBlock**)_Right;
    *(ScalarBlock**)_Right = null;
    ScalarBlock* previous = *(ScalarBlock**)holder;
    *(ScalarBlock**)holder = moved;
    if (previous != null)
    {
      ajuh(previous);
    }
  }
  return holder;
}

/// <summary>
/// Forwards the source, destination and size to akke.
/// </summary>
internal static unsafe void CopyRyToBcl(RecordLayout* src, ScalarBlock* dst, ulong size)
{
  akke(src, dst, size);
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool IsBhrNull(bhr* _Left, void* unused)
{
  return *(void**)_Left == null;
}

internal static unsafe fkc* GetFkcFromBhr(bhr* holder)
{
  return *(fkc**)holder;
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool IsBhsNull(bhs* _Left, void* unused)
{
  return *(void**)_Left == null;
}

/// <summary>
/// Forwards the source, destination and size to akkf.
/// </summary>
internal static unsafe void CopyFloatsToAah(float* src, Rgb24Pixels* dst, ulong size)
{
  akkf(src, dst, size);
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool IsBhiNull(bhi* _Left, void* unused)
{
  return *(void**)_Left == null;
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool IsBhkNull(bhk* _Left, void* unused)
{
  return *(void**)_Left == null;
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool IsBhjNull(bhj* _Left, void* unused)
{
  return *(void**)_Left == null;
}

/// <summary>
/// Frees _Ptr through ajuh; the deleter argument is not read.
/// </summary>
internal static unsafe void ReleaseFko(fko* deleter, ScalarBlock* _Ptr)
{
  ajuh(_Ptr);
}

internal static unsafe bhi* IdentityBhi(bhi* _Arg)
{
  return _Arg;
}

internal static unsafe bhk* IdentityBhk(bhk* _Arg)
{
  return _Arg;
}

/// <summary>
/// Exchanges the two stored pointers through a temporary; neither pointed-to object is touched.
/// </summary>
internal static unsafe void SwapFkdPointers(fkd** _Left, fkd** _Right)
{
  fkd* temp = *_Left;
  *_Left = *_Right;
  *_Right = temp;
}

/// <summary>
/// Gives up ownership: returns the block and clears the holder. A later release of the holder then
/// frees nothing, and the caller must free the block.
/// </summary>
internal static unsafe ScalarBlock* ReleaseFkbToBcl(fkb* holder)
{
  ScalarBlock* pointer = *(ScalarBlock**)holder;
  *(ScalarBlock**)holder = null;
  return pointer;
}

internal static unsafe fkd* IdentityFkd(fkd* _Val)
{
  return _Val;
}

internal static unsafe void CopyFloatsToRy(float* src, RecordLayout* dst, ulong size)
{
  akkc(src, dst, size);
}

internal static unsafe ProfileSource* IdentityRs(ProfileSource* _Arg)
{
  return _Arg;
}

internal static unsafe bna* IdentityBna(bna* _Val)
{
  return _Val;
}

internal static unsafe void CopyBfaToAyn(bfa* src, Bgra32Pixels* dst, ulong size)
{
  akkd(src, dst, size);
}

internal static unsafe fkn* ZeroFkn(fkn* holder, _Zero_then_variadic_args_t tag)
{
  *(void**)holder = null;
  return holder;
}

/// <summary>
/// Installs _Ptr without freeing any earlier value, so it is suited only to a holder that owns
/// nothing yet.
/// </summary>
internal static unsafe fkb* InitFkbFromBcl(fkb* holder, ScalarBlock* _Ptr)
{
  *(ScalarBlock**)holder = _Ptr;
  return holder;
}

internal static unsafe fkb* IdentityFkb(fkb* _Val)
{
  return _Val;
}

/// <summary>
/// Stores the new pointer before freeing the old one, and skips freeing when there was none.
/// Passing the pointer already held frees the block the holder still stores.
/// </summary>
internal static unsafe void ResetFkbWith(fkb* holder, ScalarBlock* _Ptr)
{
  ScalarBlock* previous = *(ScalarBlock**)holder;
  *(ScalarBlock**)holder = _Ptr;
  if (previous != null)
  {
    ajuh(previous);
  }
}

internal static unsafe fko* IdentityFko(fko* _Arg)
{
  return _Arg;
}

internal static unsafe fkd** IdentityFkdPtrPtr(fkd** _Arg)
{
  return _Arg;
}

/// <summary>
/// Stores the value read through _New_val and returns the previous pointer; nothing is freed.
/// </summary>
internal static unsafe ScalarBlock* ExchangeBcl(ScalarBlock** _Val, void** _New_val)
{
  ScalarBlock* previous = *_Val;
  *_Val = (ScalarBlock*)*_New_val;
  return previous;
}

/// <summary>
/// Copies the pointer found at *pointer into the holder; the source slot is left unchanged.
/// </summary>
internal static unsafe fkn* InitFknFromBcl(fkn* holder, _Zero_then_variadic_args_t tag, ScalarBlock** pointer)
{
  *(ScalarBlock**)holder = *pointer;
  return holder;
}

internal static unsafe ScalarBlock* ExchangeBclPointers(ScalarBlock** _Val, ScalarBlock** _New_val)
{
  ScalarBlock* previous = *_Val;
  *_Val = *_New_val;
  return previous;
}

internal static unsafe ScalarBlock** IdentityBclPtrPtr(ScalarBlock** _Arg)
{
  return _Arg;
}

internal static unsafe void* PlacementNew(ulong size, void* _Where, Streams.__clr_placement_new_t tag)
{
  return _Where;
}

internal static unsafe void delete(void* pointer, void* place, Streams.__clr_placement_new_t tag)
{
}

/// <summary>
/// Returns the stored HistogramColors pointer without taking ownership.
/// </summary>
internal static unsafe HistogramColors* GetHistogramColors(SizedBlock29* holder)
{
  return *(HistogramColors**)holder;
}

internal static unsafe ImageHistogram* GetImageHistogram(SizedBlock37* holder)
{
  return *(ImageHistogram**)holder;
}

internal static unsafe bht* IdentityBht(bht* _Arg)
{
  return _Arg;
}

internal static unsafe void ResetFnt(fnt* holder)
{
}

internal static unsafe HistogramColors* IdentityHistogramColors(HistogramColors* _Val)
{
  return _Val;
}

internal static unsafe void DestroyHistogramColors(HistogramColors* _Obj)
{
}

internal static unsafe void* PlacementNew(ulong size, void* _Where, Regions.__clr_placement_new_t tag)
{
  return _Where;
}

internal static unsafe void delete(void* pointer, void* place, Regions.__clr_placement_new_t tag)
{
}

/// <summary>
/// Passes the vector and the element to ahbg.
/// </summary>
internal static unsafe void AddAadToAwx(awx* vector, aad* _Val)
{
  ahbg(vector, _Val);
}

internal static unsafe BrushSetting* GetBrushSettingFromFpw(SizedBlock14* holder)
{
  return *(BrushSetting**)holder;
}

internal static unsafe BrushController* GetBrushControllerFromFpx(SizedBlock11* holder)
{
  return *(BrushController**)holder;
}

internal static unsafe BrushSetting* GetBrushSettingFromFpr(fpr* holder)
{
  return *(BrushSetting**)holder;
}

/// <summary>
/// Returns true when the first slot of _Left is null; the second argument is ignored.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool IsEjiNull(eji* _Left, void* unused)
{
  return *(void**)_Left == null;
}

internal static unsafe BaseLayer* GetBaseLayerFromEji(eji* holder)
{
  return *(BaseLayer**)holder;
}

internal static unsafe fpr* IdentityFpr(fpr* _Arg)
{
  return _Arg;
}

internal static unsafe fpq* IdentityFpq(fpq* _Arg)
{
  return _Arg;
}

internal static unsafe eji* IdentityEji(eji* _Arg)
{
  return _Arg;
}

internal static unsafe bhs* IdentityBhs(bhs* _Arg)
{
  return _Arg;
}

internal static unsafe void ResetFqq(fqq* holder)
{
}

internal static unsafe BaseLayer* GetBaseLayerFromEkv(SizedBlock10* holder)
{
  return *(BaseLayer**)holder;
}

internal static unsafe awy* IdentityAwy2(awy* value)
{
  return value;
}

internal static unsafe eji* IdentityEjiAlt(eji* _Arg)
{
  return _Arg;
}

internal static unsafe BrushLayer* IdentityBrushLayer(BrushLayer* _Val)
{
  return _Val;
}

internal static unsafe fpy* IdentityFpy(fpy* _Arg)
{
  return _Arg;
}

internal static unsafe BrushController* IdentityBrushController(BrushController* _Val)
{
  return _Val;
}

internal static unsafe BrushSetting* IdentityBrushSetting(BrushSetting* _Val)
{
  return _Val;
}

internal static unsafe eji* IdentityEjiThird(eji* _Arg)
{
  return _Arg;
}

internal static unsafe aad* IdentityAad(aad* _Arg)
{
  return _Arg;
}

internal static unsafe void DestroyBrushSetting(BrushSetting* _Obj)
{
}

internal static unsafe fpy* IdentityFpyAlt(fpy* _Arg)
{
  return _Arg;
}

internal static unsafe void AssignAadRangeToAwx(awx* vector, aad* first, aad* last)
{
}

internal static unsafe aad* AadIteratorDeref(aad** _It)
{
  return *_It;
}

internal static unsafe aad* IdentityAadValue(aad* _Val)
{
  return _Val;
}

internal static unsafe aad* IdentityAadArg2(aad* _Arg)
{
  return _Arg;
}

internal static unsafe aad* IdentityAadThird(aad* _Arg)
{
  return _Arg;
}

internal static unsafe void* PlacementNew(ulong size, void* _Where, Stacks.__clr_placement_new_t tag)
{
  return _Where;
}

internal static unsafe void delete(void* pointer, void* place, Stacks.__clr_placement_new_t tag)
{
}

/// <summary>
/// Reinterprets fts as ftv, so it goes down the same ahhe path as ReleaseFtv.
/// </summary>
internal static unsafe void ReleaseFts(fts* holder)
{
  ahhe((ftv*)holder);
}

internal static unsafe void ReleaseFtv(ftv* holder)
{
  ahhe(holder);
}

/// <summary>
/// Elements lie 32 bytes apart from the base pointer in the vector's first slot; _Pos 3 gives base
/// + 96 bytes. _Pos is not range-checked.
/// </summary>
internal static unsafe NativeLayouts.filesystem.PathHolder* PathAtIndex(cwm* vector, ulong _Pos)
{
  return (NativeLayouts.filesystem.PathHolder*)(*(byte**)vector + _Pos * 32ul);
}

/// <summary>
/// Pointer arithmetic on float* scales by four bytes, so _Pos 3 gives base + 12 bytes; _Pos is not
/// range-checked.
/// </summary>
internal static unsafe float* FloatAtIndex(FloatVector* vector, ulong _Pos)
{
  return *(float**)vector + _Pos;
}

internal static unsafe bool* GetBoolPointer(xn* holder)
{
  return *(bool**)holder;
}

internal static unsafe bool* GetBoolPointerPt(pt* holder)
{
  return *(bool**)holder;
}

/// <summary>
/// Reads the cancellation pointer from the holder's first slot.
/// </summary>
internal static unsafe MiplWrapper.MiplCancellation* GetCancellation(ftn* holder)
{
  return *(MiplWrapper.MiplCancellation**)holder;
}

internal static unsafe ftn* IdentityFtn(ftn* _Arg)
{
  return _Arg;
}

internal static unsafe fts* IdentityFts(fts* _Arg)
{
  return _Arg;
}

/// <summary>
/// Exchanges the two bool pointers through a temporary.
/// </summary>
internal static unsafe void SwapBoolPointers(bool** _Left, bool** _Right)
{
  bool* temp = *_Left;
  *_Left = *_Right;
  *_Right = temp;
}

internal static unsafe MiplWrapper.MiplCancellation* GetCancellationFromFtz(ftz* holder)
{
  return *(MiplWrapper.MiplCancellation**)holder;
}

internal static unsafe MiplWrapper.MiplCancellation* IdentityCancellation(
  MiplWrapper.MiplCancellation* _Val)
{
  return _Val;
}

internal static unsafe bool** IdentityBoolPtrPtr(bool** _Arg)
{
  return _Arg;
}

/// <summary>
/// Calls delete with a size of 16 only when _Dealloc is true; when it is false, nothing happens.
/// </summary>
internal static unsafe void ReleaseFur(fur* holder, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
{
  if (_Dealloc)
  {
    delete(holder, 16ul);
  }
}

internal static unsafe HDRMergingPhaseName* IdentityHdrPhase(HDRMergingPhaseName* _Arg)
{
  return _Arg;
}

internal static unsafe fua* IdentityFua(fua* value)
{
  return value;
}

internal static unsafe void ResetFuw(fuw* holder)
{
}

internal static unsafe bool* IdentityBool(bool* _Val)
{
  return _Val;
}

internal static unsafe void DestroyBool(bool* _Obj)
{
}

internal static unsafe void AssignBool(bool* _Obj, bool* value)
{
  *_Obj = *value;
}

internal static unsafe bool* AssignBoolReturn(bool* _Location, bool* value)
{
  *_Location = *value;
  return _Location;
}

internal static unsafe void* PlacementNew(ulong size, void* _Where, cf.__clr_placement_new_t tag)
{
  return _Where;
}

internal static unsafe void delete(void* pointer, void* place, cf.__clr_placement_new_t tag)
{
}

internal static unsafe void SwapVjPointers2(vj** _Left, vj** _Right)
{
  vj* temp = *_Left;
  *_Left = *_Right;
  *_Right = temp;
}

internal static unsafe vj** IdentityVjPtrPtr(vj** _Arg)
{
  return _Arg;
}

internal static unsafe void* PlacementNew(ulong size, void* _Where, Grids.__clr_placement_new_t tag)
{
  return _Where;
}

internal static unsafe void delete(void* pointer, void* place, Grids.__clr_placement_new_t tag)
{
}

internal static unsafe void ReleaseBfp(bfp* holder)
{
  ahof((vp*)holder);
}

internal static unsafe FrameworkVersionEntry* GetFrameworkVersionEntry(fzg* holder)
{
  return *(FrameworkVersionEntry**)holder;
}

/// <summary>
/// Hands the holder itself to ahoe, unlike ReleaseBfp, which reinterprets its holder as vp for
/// ahof.
/// </summary>
internal static unsafe void ReleaseFzg(fzg* holder)
{
  ahoe(holder);
}

/// <summary>
/// Releases the holder's current contents through ahof before copying _Right's contents in with
/// ahog, so the old contents are released before they are overwritten. The guard keeps
/// self-assignment from releasing the data it would then copy.
/// </summary>
internal static unsafe bfp* AssignBfp(bfp* holder, bfp* _Right)
{
  if (holder != _Right)
  {
    ahof((vp*)holder);
    ahog((vp*)holder, (vp*)_Right);
  }
  return holder;
}

internal static unsafe void ReleaseVp(vp* holder)
{
  ahof(holder);
}

/// <summary>
/// Reinterprets the holder as fzq; CastFztToFzq below does the same for fzt.
/// </summary>
internal static unsafe fzq* CastFzgToFzq(fzg* holder)
{
  return (fzq*)holder;
}

internal static unsafe fzq* CastFztToFzq(fzt* holder)
{
  return (fzq*)holder;
}

internal static unsafe bfp* IdentityBfp(bfp* _Val)
{
  return _Val;
}

internal static unsafe bfp* IdentityBfpAlt(bfp* _Arg)
{
  return _Arg;
}

/// <summary>
/// Returns self as is; nothing in other is read.
/// </summary>
[SpecialName]
internal static unsafe fzp* AssignFzp(fzp* self, fzp* other)
{
  return self;
}

internal static unsafe FrameworkVersionEntry* IdentityFrameworkVersionEntry(
  FrameworkVersionEntry* _Ptr)
{
  return _Ptr;
}

/// <summary>
/// Initializes the entry by calling ahpr with 0; the allocator is not read, and
/// ResetFrameworkVersionEntry makes the same call.
/// </summary>
internal static unsafe void InitFrameworkVersionEntry(fzq* allocator, FrameworkVersionEntry* _Ptr)
{
  ahpr(_Ptr, 0u);
}

/// <summary>
/// Calls delete with a size of 16 only when _Dealloc is true.
/// </summary>
internal static unsafe void ReleaseGak(gak* holder, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
{
  if (_Dealloc)
  {
    delete(holder, 16ul);
  }
}

internal static unsafe void ResetFrameworkVersionEntry(FrameworkVersionEntry* _Location)
{
  ahpr(_Location, 0u);
}

internal static unsafe uint* IdentityUintPtr(uint* _Arg)
{
  return _Arg;
}

internal static unsafe ahx* IdentityAhx(ahx* value)
{
  return value;
}

internal static unsafe void* PlacementNew(ulong size, void* _Where, Queues.__clr_placement_new_t tag)
{
  return _Where;
}

internal static unsafe void delete(void* pointer, void* place, Queues.__clr_placement_new_t tag)
{
}

internal static unsafe void* PlacementNew(ulong size, void* _Where, Volumes.__clr_placement_new_t tag)
{
  return _Where;
}

internal static unsafe void delete(void* pointer, void* place, Volumes.__clr_placement_new_t tag)
{
}

internal static unsafe bnk* ZeroBnk(bnk* holder)
{
  *(Bgra32Pixels**)holder = null;
  return holder;
}

/// <summary>
/// Uses the same order as MoveAssignFkb: take the block from _Right, clear _Right, install the
/// block in holder, then free holder's previous block; self-assignment leaves the holder unchanged.
/// </summary>
internal static unsafe bnk* MoveAssignBnk(bnk* holder, bnk* _Right)
{
  if (holder != _Right)
  {
    Bgra32Pixels* moved = *(Bgra32Pixels**)_Right;
    *(Bgra32Pixels**)_Right = null;
    Bgra32Pixels* previous = *(Bgra32Pixels**)holder;
    *(Bgra32Pixels**)holder = moved;
    if (previous != null)
    {
      ajuh(previous);
    }
  }
  return holder;
}

internal static unsafe void CopyRyToAyn(RecordLayout* src, Bgra32Pixels* dst, ulong size)
{
  aklx(src, dst, size);
}

/// <summary>
/// Returns the pixel block and clears the holder, so ownership passes to the caller.
/// </summary>
internal static unsafe Bgra32Pixels* ReleaseBnkToAyn(bnk* holder)
{
  Bgra32Pixels* pointer = *(Bgra32Pixels**)holder;
  *(Bgra32Pixels**)holder = null;
  return pointer;
}

internal static unsafe bnp* ZeroBnp(bnp* holder, _Zero_then_variadic_args_t tag)
{
  *(void**)holder = null;
  return holder;
}

internal static unsafe bnk* IdentityBnk(bnk* _Val)
{
  return _Val;
}

/// <summary>
/// Installs _Ptr first, then frees the previous block if there was one; passing the pointer already
/// held frees the installed block.
/// </summary>
internal static unsafe void ResetBnkWith(bnk* holder, Bgra32Pixels* _Ptr)
{
  Bgra32Pixels* previous = *(Bgra32Pixels**)holder;
  *(Bgra32Pixels**)holder = _Ptr;
  if (previous != null)
  {
    ajuh(previous);
  }
}

internal static unsafe bnq* IdentityBnq(bnq* _Arg)
{
  return _Arg;
}

/// <summary>
/// Stores the pointer read through _New_val and returns the old one without freeing it.
/// </summary>
internal static unsafe Bgra32Pixels* ExchangeAyn(Bgra32Pixels** _Val, void** _New_val)
{
  Bgra32Pixels* previous = *_Val;
  *_Val = (Bgra32Pixels*)*_New_val;
  return previous;
}

internal static unsafe Bgra32Pixels* ExchangeAynPointers(Bgra32Pixels** _Val, Bgra32Pixels** _New_val)
{
  Bgra32Pixels* previous = *_Val;
  *_Val = *_New_val;
  return previous;
}

internal static unsafe void* PlacementNew(ulong size, void* _Where, Nodes.__clr_placement_new_t tag)
{
  return _Where;
}

internal static unsafe void delete(void* pointer, void* place, Nodes.__clr_placement_new_t tag)
{
}

internal static unsafe void* PlacementNew(ulong size, void* _Where, Cursors.__clr_placement_new_t tag)
{
  return _Where;
}

internal static unsafe void delete(void* pointer, void* place, Cursors.__clr_placement_new_t tag)
{
}

/// <summary>
/// Delegates to roundf, which rounds halfway cases away from zero: 2.5 gives 3 and -2.5 gives -3.
/// </summary>
internal static float round(float _Xx)
{
  return roundf(_Xx);
}

internal static unsafe void* PlacementNew(ulong size, void* _Where, Sentinels.__clr_placement_new_t tag)
{
  return _Where;
}

internal static unsafe void delete(void* pointer, void* place, Sentinels.__clr_placement_new_t tag)
{
}

/// <summary>
/// Reads the base pointer from the holder's first slot and steps 16 bytes past it, so a base of
/// 0x1000 gives 0x1010; the bytes skipped are not examined.
/// </summary>
internal static unsafe CharBuffer* GetGeometryAfterHeader(NodeRefHolder* holder)
{
  return (CharBuffer*)(*(byte**)holder + 16);
}
}
