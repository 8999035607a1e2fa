// Stand-in for the native engine's Module1 entry points that no wrapper file holds. Linked into
// 028_MiplWrapper, where Module1 is an internal partial class. The composer, layer, image and
// loader entry points forward to mipl.Engine or read and write the stand-in's engine structs;
// memory is native memory; the std and boost containers behind the other pointers are not modelled,
// so their helpers leave them as they are.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using mipl;
using NativeLayouts;

internal unsafe partial class Module1
{
    internal static long xiv;
    internal static int xiw;

    // Composer entry points.
    internal static Composer* CreateComposer() => Engine.CreateComposer();
    internal static void DestroyComposer(Composer* composer) => Engine.DestroyComposer(composer);
    internal static void ajwe(Composer* composer) { if (composer->State != 0) Engine.DestroyComposer(composer); }
    internal static Composer* ajwd(Composer* target, Composer* source) { *target = *source; source->State = 0; return target; }
    internal static void SetProcessingMode(Composer* composer, ComposerProcessingMode mode) => Engine.State(composer).ProcessingMode = mode;

    /// <summary>
    /// Moves the layer at sourceIdx to destinationIdx; indices outside the layer list move nothing.
    /// </summary>
    internal static void MoveLayers(Composer* composer, ulong sourceIdx, ulong destinationIdx)
    {
        var layers = Engine.State(composer).Layers;
        if (sourceIdx >= (ulong)layers.Count || destinationIdx >= (ulong)layers.Count)
            return;
        object layer = layers[(int)sourceIdx];
        layers.RemoveAt((int)sourceIdx);
        layers.Insert((int)destinationIdx, layer);
    }

    internal static void CancelRender(Composer* composer) { }
    internal static void CancelBackgroundRemove(Composer* composer) { }
    internal static void DumpState(Composer* composer)
    {
        ComposerState state = Engine.State(composer);
        Trace.TraceInformation("composer: mode {0}, {1} layers, mask {2}, setup {3}, high resolution {4}", state.ProcessingMode, state.Layers.Count, string.Join(",", state.Mask), state.InSetup, state.HighResolution);
    }
    internal static void ForceShutDown(Composer* composer) => Engine.State(composer).IsShutDown = true;
    internal static void ShutDown(Composer* composer) => Engine.State(composer).IsShutDown = true;
    internal static void CopyMask(Composer* composer) { ComposerState state = Engine.State(composer); state.MaskClipboard = new System.Collections.Generic.HashSet<mipl.AIMaskingObject>(state.Mask); }

    /// <summary>
    /// With nothing copied the current mask stays as it is.
    /// </summary>
    internal static void PasteMask(Composer* composer) { ComposerState state = Engine.State(composer); if (state.MaskClipboard != null) state.Mask = new System.Collections.Generic.HashSet<mipl.AIMaskingObject>(state.MaskClipboard); }
    internal static mipl.LuminositySettings ConvertLuminositySettingsStruct(Common.ImageProcessing.Primitives.LuminositySettings settings) => new mipl.LuminositySettings();
    internal static void AddLuminosity(Composer* composer, mipl.LuminositySettings settings, bool applyToPreview) => Engine.State(composer).Luminosity = settings;
    internal static void ResetLuminosityMask(Composer* composer) => Engine.State(composer).Luminosity = null;
    internal static void SetColorSelectionRange(Composer* composer, float range, bool applyToPreview) { ComposerState state = Engine.State(composer); state.ColorSelectionRange = range; state.HasColorSelection = true; }
    internal static void ResetColorSelection(Composer* composer) => Engine.State(composer).HasColorSelection = false;
    internal static void AddObjectMask(Composer* composer, mipl.AIMaskingObject maskingObject) => Engine.State(composer).Mask.Add(maskingObject);
    internal static void TakeAwayObjectMask(Composer* composer, mipl.AIMaskingObject maskingObject) => Engine.State(composer).Mask.Remove(maskingObject);
    internal static void SetRefinementMode(Composer* composer, mipl.RefinementMode mode) => Engine.State(composer).Refinement = mode;
    internal static void FinishSAMPreviewMode(Composer* composer) => Engine.State(composer).Mode = null;
    internal static void CancelMaskingPreview(Composer* composer) => Engine.State(composer).Mode = null;
    internal static void FinishEraseMode(Composer* composer) => Engine.State(composer).Mode = null;
    internal static void CancelPreview(Composer* composer) => Engine.State(composer).Mode = null;
    internal static void FinishCloneAndStampMode(Composer* composer) => Engine.State(composer).Mode = null;
    internal static void BeginCompareBlindMode(Composer* composer) => Engine.State(composer).CompareBlind = true;
    internal static void FinishCompareBlindMode(Composer* composer) => Engine.State(composer).CompareBlind = false;
    internal static void GetCropDescription(Composer* composer, CropDescription* crop) => *crop = Engine.State(composer).Crop;
    internal static void DisableHighResolution(Composer* composer) => Engine.State(composer).HighResolution = false;
    internal static void EnableHighResolution(Composer* composer) => Engine.State(composer).HighResolution = true;
    internal static void StartSetup(Composer* composer) => Engine.State(composer).InSetup = true;
    internal static void FinishSetup(Composer* composer) => Engine.State(composer).InSetup = false;

    // Image reading.
    internal static ImageLoader* GetImageLoader() => Engine.Loader;
    internal static void CancelImageLoad(ImageLoader* loader, int id) => Engine.CancelLoad(id);
    internal static void CancelAllImageLoads(ImageLoader* loader) => Engine.CancelAllLoads();
    internal static ImageReaderErrorCode ReadImage(ImageLoader* loader, string path, int id, Image** image) => Engine.ReadImage(path, id, image);
    internal static void DestroyImage(Image* image) => Engine.DestroyImage(image);
    internal static Image* CreateImage(int width, int height, byte[] pixels) => Engine.CreateImage(width, height, pixels);

    // Layers: the shared pointers hold the layer's address in their first eight bytes.
    internal static AdjustmentLayer* GetAdjustmentLayer(SizedBlock05* holder) => holder == null ? null : *(AdjustmentLayer**)holder;
    internal static ImageLayer* GetImageLayer(SizedBlock38* holder) => holder == null ? null : *(ImageLayer**)holder;
    internal static MaskImage* GetMaskImage(SizedBlock51* holder) => holder == null ? null : *(MaskImage**)holder;
    internal static void DeleteAdjustmentLayerHolder(AdjustmentLayerSharedPtr* holder, int flags) { if ((flags & 1) != 0) NativeMemory.Free(holder); }
    internal static void DeleteImageLayerHolder(ImageLayerSharedPtr* holder, int flags) { if ((flags & 1) != 0) NativeMemory.Free(holder); }
    internal static void DeleteMaskImageHolder(MaskImageSharedPtr* holder, int flags) { if ((flags & 1) != 0) NativeMemory.Free(holder); }
    internal static void DeleteNativeBuffer(NativeBuffer* buffer, uint flags) { if ((flags & 1) != 0) NativeMemory.Free(buffer); }
    internal static bool GetLayerEnabled(mipl.BaseLayer* layer) => layer->Enabled;
    internal static void SetLayerEnabled(mipl.BaseLayer* layer, bool enabled) => layer->Enabled = enabled;
    internal static int GetLayerLevel(mipl.BaseLayer* layer) => layer->Level;
    internal static float GetLayerOpacity(mipl.BaseLayer* layer) => layer->Opacity;
    internal static void SetLayerOpacity(mipl.BaseLayer* layer, float opacity) => layer->Opacity = opacity;
    internal static float GetLayerEffectAmount(mipl.BaseLayer* layer) => layer->EffectAmount;
    internal static void SetLayerEffectAmount(mipl.BaseLayer* layer, float amount) => layer->EffectAmount = amount;
    internal static BlendModeType GetLayerBlendMode(mipl.BaseLayer* layer) => layer->BlendMode;
    internal static void SetLayerBlendMode(mipl.BaseLayer* layer, BlendModeType mode) => layer->BlendMode = mode;

    // Memory.
    internal static void* @new(ulong size) => NativeMemory.Alloc((nuint)size);
    internal static void* yun(ulong size) => NativeMemory.Alloc((nuint)size);
    internal static void* AllocateLarge(ulong size) => NativeMemory.Alloc((nuint)size);
    internal static void* ajva(ulong size) => NativeMemory.Alloc((nuint)size);
    internal static void delete(void* pointer, ulong size) => NativeMemory.Free(pointer);
    internal static void ajuh(void* pointer) => NativeMemory.Free(pointer);
    internal static void zvg(ulong address) => NativeMemory.Free((void*)address);
    internal static void FreeBuffer(void* pointer) => NativeMemory.Free(pointer);
    /// <summary>
    /// Win32 LocalFree releases a LocalAlloc block and returns NULL on success. Here nothing is
    /// returned, and the address goes to NativeMemory.Free.
    /// </summary>
    internal static void LocalFree(long pointer) => NativeMemory.Free((void*)pointer);
    internal static void ReleaseHandle(ulong pointer) => NativeMemory.Free((void*)pointer);
    internal static void DeallocateNodes(NodeAllocatorBase* allocator, NodeHandle* nodes, ulong count) => NativeMemory.Free(nodes);
    internal static void DeallocateVector(VectorAllocatorBase* allocator, VectorPointer* storage, ulong count) => NativeMemory.Free(storage);
    internal static void aabg() => throw new InvalidOperationException("vector too long");
    internal static void xnl() => throw new OutOfMemoryException("array new length");
    internal static void ThrowBadArrayLength() => throw new OutOfMemoryException("array new length");
    /// <summary>
    /// The memory_order argument is ignored. Interlocked.Add is a full fence, at least as strong as
    /// any order std::atomic accepts.
    /// </summary>
    internal static void AtomicAdd(AtomicRef* counter, int value, memory_order order) => Interlocked.Add(ref *(int*)counter, value);
    internal static void _atexit_m(delegate*<void> handler) => AppDomain.CurrentDomain.ProcessExit += (sender, args) => handler();

    // Copies of engine buffers.
    internal static void ajvi(ayn* src, RecordLayout* dst, ulong size) => Buffer.MemoryCopy(src, dst, size, size);
    internal static void ajvj(aah* src, RecordLayout* dst, ulong size) => Buffer.MemoryCopy(src, dst, size, size);
    internal static void ajvk(RecordLayout* src, aah* dst, ulong size) => Buffer.MemoryCopy(src, dst, size, size);
    internal static void akkc(float* src, RecordLayout* dst, ulong size) => Buffer.MemoryCopy(src, dst, size, size);
    internal static void akkd(bfa* src, Bgra32Pixels* dst, ulong size) => Buffer.MemoryCopy(src, dst, size, size);
    internal static void akke(RecordLayout* src, ScalarBlock* dst, ulong size) => Buffer.MemoryCopy(src, dst, size, size);
    internal static void akkf(float* src, Rgb24Pixels* dst, ulong size) => Buffer.MemoryCopy(src, dst, size, size);
    internal static void aklx(RecordLayout* src, Bgra32Pixels* dst, ulong size) => Buffer.MemoryCopy(src, dst, size, size);
    internal static ulong ajuz(NativeRecord* record) => record->Size;
    internal static float* astt(NativeRecord* record) => (float*)record->Data;
    internal static ulong akju(fkf* record) => record->Size;
    internal static bfa* akjv(fkf* record) => (bfa*)record->Data;
    internal static Bgra32Pixels* ajuq(void* data) => (Bgra32Pixels*)data;
    internal static RecordLayout* astn(void* data) => (RecordLayout*)data;

    // Values written into engine structs.
    internal static void ajtt(ia* target, int x, int y, int width, int height) { int* values = (int*)target; values[0] = x; values[1] = y; values[2] = width; values[3] = height; }
    internal static void ajtu(aad* target, float x, float y) { ((float*)target)[0] = x; ((float*)target)[1] = y; }
    internal static void ajtv(aae* target, int x, int y) { ((int*)target)[0] = x; ((int*)target)[1] = y; }
    internal static void ajtw(im* target, int width, int height) { ((int*)target)[0] = width; ((int*)target)[1] = height; }
    internal static rj* ajuj(rj* target, bool value) { *(bool*)target = value; return target; }
    internal static void agpl(yv* target, byte* value) => *(byte*)target = *value;
    internal static void ahog(vp* target, vp* source) => *(long*)target = *(long*)source;
    internal static void ajlj(ui* target, ui* source) => *(long*)target = *(long*)source;
    internal static void ahpr(FrameworkVersionEntry* entry, uint value) => *(uint*)entry = value;
    internal static long yli(adh* holder) => 0;
    internal static void ResetIteratorCore(IteratorHolder* iterator) => *(long*)iterator = 0;
    internal static bool CompareIterators(IteratorHolder* left, IteratorHolder* right) => *(long*)left == *(long*)right;
    internal static bool EquivalentCode(boost.system.error_code* code, int condition, boost.system.error_category* category) => *(int*)code == condition && *(boost.system.error_category**)((byte*)code + 8) == category;

    /// <summary>
    /// Writes the system's text for the error number into the buffer, cut to fit.
    /// </summary>
    internal static sbyte* FormatSystemMessage(int error, sbyte* buffer, ulong length)
    {
        if (length == 0)
            return buffer;
        string message = Marshal.GetPInvokeErrorMessage(error);
        int count = (int)Math.Min((ulong)message.Length, length - 1);
        for (int i = 0; i < count; i++)
            buffer[i] = (sbyte)(message[i] < 128 ? message[i] : '?');
        buffer[count] = 0;
        return buffer;
    }

    internal static float roundf(float value) => MathF.Round(value, MidpointRounding.AwayFromZero);

    // The stand-in has no C files: reading and writing report end of file.
    internal static int fgetc(_iobuf* file) => -1;
    internal static int fputc(sbyte value, _iobuf* file) => -1;
    internal static int ungetc(byte value, _iobuf* file) => -1;

    // The managed handle behind the handle scope.
    internal static void ajrc(object value) => xiv = GCHandle.ToIntPtr(GCHandle.Alloc(value));
    internal static object ajrd() => xiv == 0 ? null : GCHandle.FromIntPtr((nint)xiv).Target;
    internal static void ajre() { if (xiv != 0) GCHandle.FromIntPtr((nint)xiv).Free(); xiv = 0; }

    // Constructors, destructors and container helpers of types the stand-in does not model.
    internal static void aabh(bgw* vector, ulong capacity) { }
    internal static void abcx(bxn* self) { }
    internal static void abkk(cct* self) { }
    internal static void abko(ccu* self) { }
    internal static void acee(cua* self) { }
    internal static void ajwr(GenRestorationProcessor* self) { }
    internal static void ajwv(SmartSearchProcessor* self) { }
    internal static void ahhe(ftv* self) { }
    internal static void ahoe(fzg* self) { }
    internal static void ahof(vp* self) { }
    internal static void ajlh(hhq* self) { }
    internal static void afwg(ks* self) { }
    internal static void zos(axh* self) { }
    internal static void ajtx(Parameter* self) { }
    internal static void ajty(Parameter* target, Parameter* source) { }
    internal static void xzo(PathBase* self) { }
    internal static void yda(PathBase* self) { }
    internal static void ydc(PathBase* target, PathBase* source) { }
    internal static void DestroyNodeIterator(NodeIteratorHolder* self) { }
    internal static void DestructProfile(ColorProfile* self) { }
    internal static void DestructVector(VectorHolder* self) { }
    internal static void TidyStorage(ByteAllocatorHandle* self) { }
    internal static void PushBack(CharBuffer* self, sbyte value) { }
    internal static ColorProfile* ConstructProfile(ColorProfile* target, Blob* source) => target;
    internal static cwm* achj(cwm* target, cwm* source) => target;
    internal static void achs(cwm* target, filesystem.PathHolder* path) { }
    internal static CharBuffer* adpy(CharBuffer* left, CharBuffer* right) => left;
    internal static float* aghm(FloatVector* vector, float* value) => null;
    internal static avv* aghq(AuVector* vector, avv* value) => null;
    internal static void ahbg(awx* vector, aad* value) { }
    internal static void ajlr(dgy* vector, ParameterDefinition* value) { }
    internal static void ajlw(djz* vector, cwm* value) { }
    internal static void ajly(tt* vector, ulong* value) { }
    internal static void ajma(vd* vector, CharBuffer* value) { }
    internal static void ajmd(we* vector, ia* value) { }
    internal static void ajmf(pv* vector, float* value) { }
    internal static void ajql(CharBuffer* target, CharBuffer* source) { }
    internal static ParameterDefinition* ajqs(ParameterDefinition* target, ParameterDefinition* source) => target;
    internal static avv* aspn(avv* target, avv* source) => target;
    internal static cwm* assa(cwm* target, cwm* source) => target;
    internal static ParameterDefinition* astk(ParameterDefinition* target, ParameterDefinition* source) => target;
    internal static void asng(FloatVector* target, FloatVector* source) { }
    internal static void aspc(AuVector* target, AuVector* source) { }
}
