// Part of the stand-in for the engine wrapper's layer and edits (the image engine is not rebuilt):
// the masks a layer and its edits were given (strokes, gradients, fills, inverts and clears, as the
// engine was given them), the erase tool's mask and what it erased, and the clone tool's stamps.
// Nothing is drawn or inpainted: an erase completes and leaves the pixels as they are.
using System.Collections.Generic;
using System.Linq;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Primitives;

namespace MiplWrapper
{
    /// <summary>
    /// A point of a brush stroke and the brush it was painted with.
    /// </summary>
    public readonly record struct MiplStrokePoint(Offset Point, RoundBrushSettings Brush);

    /// <summary>
    /// A brush stroke in the brush mode it was painted in.
    /// </summary>
    public sealed record MiplStroke(BrushModesEnum Mode, IReadOnlyList<MiplStrokePoint> Points);

    public sealed record MiplGradient(float Blend, Offset Point, float Rotation, bool Subtract);

    public sealed record MiplRadialGradient(Offset Point, float Rotation, float InnerRadius, float OuterRadius, float AspectRatio, bool Invert);

    /// <summary>
    /// A fill or an invert of the whole mask.
    /// </summary>
    public enum MiplMaskChange
    {
        Fill,
        Invert
    }

    /// <summary>
    /// A stamp of the clone tool: the stroke painted from the clone point at the stamp point.
    /// </summary>
    public sealed record MiplStamp(Offset ClonePoint, Offset StampPoint, MiplStroke Stroke);

    /// <summary>
    /// What the erase tool did: the masked area erased or restored, or the wires or dust found.
    /// </summary>
    public sealed record MiplErased(string Kind, MiplMask Area);

    /// <summary>
    /// A mask as the engine was given it: its operations in order. A clear empties it.
    /// </summary>
    public sealed class MiplMask
    {
        private readonly List<object> _operations;

        public MiplMask() : this(new List<object>())
        {
        }

        private MiplMask(List<object> operations) => _operations = operations;

        public IReadOnlyList<object> Operations => _operations;

        public bool IsEmpty => _operations.Count == 0;

        internal void Add(object operation) => _operations.Add(operation);

        internal void Remove(object operation) => _operations.RemoveAll(o => ReferenceEquals(o, operation));

        internal void Clear() => _operations.Clear();

        internal MiplMask Copy() => new MiplMask(new List<object>(_operations));
    }

    public sealed partial class MiplEdit
    {
        private Dictionary<int, MiplMask> _effectMasks = new();

        public MiplMask Mask { get; private set; } = new MiplMask();

        public MiplMask GetEffectMask(int effectMaskId) =>
            _effectMasks.TryGetValue(effectMaskId, out MiplMask mask) ? mask : _effectMasks[effectMaskId] = new MiplMask();

        internal void SetMask(int? effectMaskId, MiplMask mask)
        {
            if (effectMaskId is int id)
                _effectMasks[id] = mask;
            else
                Mask = mask;
            HasMask = !Mask.IsEmpty || _effectMasks.Values.Any(effectMask => !effectMask.IsEmpty);
        }

        private void CopyMasksTo(MiplEdit copy)
        {
            copy.Mask = Mask.Copy();
            copy._effectMasks = _effectMasks.ToDictionary(pair => pair.Key, pair => pair.Value.Copy());
        }
    }

    public sealed partial class MiplLayer
    {
        /// <summary>
        /// The layer's own mask.
        /// </summary>
        public MiplMask Mask { get; internal set; } = new MiplMask();

        /// <summary>
        /// The erase tool's mask, painted in erase mode.
        /// </summary>
        public MiplMask EraseMask { get; internal set; } = new MiplMask();

        public IReadOnlyList<MiplErased> Erased { get; internal set; } = new List<MiplErased>();

        public IReadOnlyList<MiplStamp> Stamps { get; internal set; } = new List<MiplStamp>();

        internal MiplEdit FindEdit(string editId) => _edits.FirstOrDefault(edit => edit.Id == editId);

        private void CopyMasksTo(MiplLayer copy)
        {
            copy.Mask = Mask.Copy();
            copy.EraseMask = EraseMask.Copy();
            copy.Erased = Erased.ToList();
            copy.Stamps = Stamps.ToList();
        }

        /// <summary>
        /// A stamp, and an erase below, is the current edit's result too: the parameter the tool reads back is set.
        /// </summary>
        internal void AddStamp(MiplStamp stamp)
        {
            Stamps = Stamps.Append(stamp).ToList();
            SetCurrentEditEffectParameter("CLONE", "CLONE_GEOMETRY", 1, null);
        }

        public override void BeginEraseModeOnLayer() => _composer.BeginErasing(Id);

        public override void FinishEraseMode() => _composer.FinishErasing(Id);

        /// <summary>
        /// The engine loads no ML framework: the wires and dust are noted as removed, nothing is found.
        /// </summary>
        public override void EraseWires()
        {
            AddErased("Wires", new MiplMask());
            SetCurrentEditEffectParameter("ERASE", "ERASE_WIRES", 1, null);
            _composer.Answer(() => RaiseEraseWiresRequested(ImageInpaintStatuses.Ok));
        }

        public override void EraseDust()
        {
            AddErased("Dust", new MiplMask());
            SetCurrentEditEffectParameter("ERASE", "ERASE_DUST", 1, null);
            _composer.Answer(() => RaiseEraseDustRequested(ImageInpaintStatuses.Ok));
        }

        /// <summary>
        /// The painted area is erased (kept as erased, the pixels as they are) and the mask cleared.
        /// </summary>
        public override void EraseMasked()
        {
            AddErased("Masked", EraseMask);
            SetCurrentEditEffectParameter("ERASE", "ERASE_MASKED", 1, null);
            EraseMask = new MiplMask();
            _composer.Answer(() => RaiseEraseMaskedRequested(ImageInpaintStatuses.Ok));
        }

        /// <summary>
        /// The painted area gets its original pixels back.
        /// </summary>
        public override void RestoreMasked()
        {
            AddErased("Restored", EraseMask);
            EraseMask = new MiplMask();
        }

        private void AddErased(string kind, MiplMask area) => Erased = Erased.Append(new MiplErased(kind, area.Copy())).ToList();
    }
}
