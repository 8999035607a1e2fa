// Part of the stand-in for the engine wrapper's composer (the image engine is not rebuilt): the
// mask painter. It keeps what a mask is given (strokes, linear and radial gradients, fills, inverts
// and clears) in the mask drawn into (a layer's, an edit's, an edit's effect mask, or the erase
// tool's of the layer in erase mode), the clone tool's points and stamps, and stores and
// restores masks, stamps and erase results (with the result parameter they set on the edit current
// when stored, which a restore sets back on that edit) by id. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Base.Parameters;
using Common.ImageProcessing.Primitives;

namespace MiplWrapper
{
    public sealed partial class MiplComposer
    {
        /// <summary>
        /// The mask drawn into; with no layer named, the mask drawn before any drawing was begun.
        /// </summary>
        private sealed record MaskTarget(string LayerId, string EditId, int? EffectMaskId, bool IsErase);

        private sealed record StoredMask(MaskTarget Target, MiplMask Mask);

        private sealed record StoredStamps(string LayerId, string EditId, IReadOnlyList<MiplStamp> Stamps, float[] Results);

        private sealed record StoredErase(string LayerId, string EditId, IReadOnlyList<MiplErased> Erased, float[] Results);

        // The result parameters that an erase or a stamp sets on the current edit (MiplLayer.Masks.cs).
        private static readonly string[] EraseResults = { "ERASE_MASKED", "ERASE_DUST", "ERASE_WIRES" };
        private static readonly string[] CloneResults = { "CLONE_GEOMETRY" };

        private static readonly MaskTarget NoTarget = new(null, null, null, false);

        private MaskTarget _drawing;
        // The layer that began erase mode last, until it finishes it, and whether it did so after the
        // drawing begun last.
        private string _erasingLayerId;
        private bool _isErasingLast;
        private MiplMask _looseMask = new();
        private List<MiplStrokePoint> _strokePoints;
        private object _strokeGradient;
        private string _cloneLayerId;
        private Offset _clonePoint;
        private Offset _stampPoint;

        public override void BeginDrawingForLayer(string layerId) => BeginDrawing(new MaskTarget(layerId, null, null, false));
        public override void BeginDrawingForEdit(string editId, string layerId) => BeginDrawing(new MaskTarget(layerId, editId, null, false));

        public override void BeginDrawingForEffectMask(string editId, string layerId, int effectMaskID) =>
            BeginDrawing(new MaskTarget(layerId, editId, effectMaskID, false));

        private void BeginDrawing(MaskTarget target)
        {
            _mode = "Drawing";
            _drawing = target;
            _isErasingLast = false;
        }

        internal void BeginErasing(string layerId)
        {
            _erasingLayerId = layerId;
            _isErasingLast = true;
        }

        internal void FinishErasing(string layerId)
        {
            if (_erasingLayerId == layerId) _erasingLayerId = null;
        }

        public override void FinishDrawing()
        {
            _mode = null;
            _drawing = null;
            Answer(RaiseDrawingFinished);
        }

        public override void StartStroke()
        {
            _strokePoints = new List<MiplStrokePoint>();
            _strokeGradient = null;
        }

        public override void Stroke(Offset point, RoundBrushSettings brushSetting)
        {
            (_strokePoints ??= new List<MiplStrokePoint>()).Add(new MiplStrokePoint(point, brushSetting));
            Answer(RaiseBrushRendered);
        }

        /// <summary>
        /// The painted stroke goes into the mask drawn into, or, in clone and stamp mode, is a stamp
        /// from the clone point at the stamp point; gives the id of the mask as it is now.
        /// </summary>
        public override string FinishStroke()
        {
            if (_strokePoints?.Count > 0)
            {
                var stroke = new MiplStroke(BrushMode, _strokePoints.ToList());
                if (_cloneLayerId != null)
                    Find(_cloneLayerId)?.AddStamp(new MiplStamp(_clonePoint, _stampPoint, stroke));
                else
                    ChangeMask(mask => mask.Add(stroke));
            }

            _strokePoints = null;
            _strokeGradient = null;
            Answer(RaiseStrokeFinished);
            return StoreMask();
        }

        private string Store(object value)
        {
            string id = Guid.NewGuid().ToString();
            _stored[id] = value;
            return id;
        }

        /// <summary>
        /// The erase mask of the layer in erase mode, unless drawing begun since it began is on: a
        /// layer left in erase mode takes no mask drawn later.
        /// </summary>
        private MaskTarget CurrentTarget() =>
            _erasingLayerId != null && (_isErasingLast || _drawing == null) ? new MaskTarget(_erasingLayerId, null, null, true) : _drawing ?? NoTarget;

        /// <summary>
        /// Null when the layer or edit is gone.
        /// </summary>
        private MiplMask GetMask(MaskTarget target)
        {
            if (target.LayerId == null) return _looseMask;
            MiplLayer layer = Find(target.LayerId);
            if (layer == null) return null;
            if (target.IsErase) return layer.EraseMask;
            if (target.EditId == null) return layer.Mask;
            MiplEdit edit = layer.FindEdit(target.EditId);
            return edit == null ? null : target.EffectMaskId is int id ? edit.GetEffectMask(id) : edit.Mask;
        }

        private void SetMask(MaskTarget target, MiplMask mask)
        {
            if (target.LayerId == null)
            {
                _looseMask = mask;
                return;
            }

            MiplLayer layer = Find(target.LayerId);
            if (layer == null) return;
            if (target.IsErase) layer.EraseMask = mask;
            else if (target.EditId == null) layer.Mask = mask;
            else layer.FindEdit(target.EditId)?.SetMask(target.EffectMaskId, mask);
        }

        private void ChangeMask(Action<MiplMask> change)
        {
            MaskTarget target = CurrentTarget();
            MiplMask mask = GetMask(target);
            if (mask == null) return;
            change(mask);
            SetMask(target, mask);
        }

        public override string StoreMask()
        {
            MaskTarget target = CurrentTarget();
            return Store(new StoredMask(target, GetMask(target)?.Copy() ?? new MiplMask()));
        }

        public override void RestoreMask(string maskId)
        {
            if (maskId != null && _stored.TryGetValue(maskId, out object stored) && stored is StoredMask mask)
                SetMask(mask.Target, mask.Mask.Copy());
        }

        public override string ClearMask()
        {
            ChangeMask(mask => mask.Clear());
            return StoreMask();
        }

        public override string FillMask()
        {
            ChangeMask(mask =>
            {
                mask.Clear();
                mask.Add(MiplMaskChange.Fill);
            });
            return StoreMask();
        }

        public override string InvertMask()
        {
            ChangeMask(mask => mask.Add(MiplMaskChange.Invert));
            return StoreMask();
        }

        public override void AppendRadialGradient(Offset point, float rotation, float innerRadius, float outerRadius, float aspectRatio, bool invert, bool applyToPreview) =>
            AppendGradient(new MiplRadialGradient(point, rotation, innerRadius, outerRadius, aspectRatio, invert), applyToPreview);

        public override void AppendGradient(float blend, Offset point, float rotation, bool applyToPreview, bool subtract) =>
            AppendGradient(new MiplGradient(blend, point, rotation, subtract), applyToPreview);

        /// <summary>
        /// A preview is shown, not kept. In an open stroke a gradient takes the place of the one
        /// given before in it: the gradient was moved.
        /// </summary>
        private void AppendGradient(object gradient, bool applyToPreview)
        {
            if (applyToPreview) return;
            object replaced = _strokePoints != null ? _strokeGradient : null;
            ChangeMask(mask =>
            {
                if (replaced != null) mask.Remove(replaced);
                mask.Add(gradient);
            });
            if (_strokePoints != null) _strokeGradient = gradient;
        }

        public override void BeginCloneAndStampModeOnLayer(string layerId)
        {
            _mode = "CloneAndStamp";
            _cloneLayerId = layerId;
        }

        public override void SetClonePoint(Offset clonePoint) => _clonePoint = clonePoint;
        public override void SetStampPoint(Offset stampPoint) => _stampPoint = stampPoint;

        public override void FinishCloneAndStampMode()
        {
            _mode = null;
            _cloneLayerId = null;
            _api.FinishCloneAndStampMode();
        }

        /// <summary>
        /// The stamps of the layer cloned on, with the result they set on its current edit, which a
        /// restore sets back on that edit while it is the layer's.
        /// </summary>
        public override string StoreCloneAndStamp()
        {
            MiplLayer layer = Find(_cloneLayerId);
            return Store(new StoredStamps(_cloneLayerId, layer?.GetCurrentEdit().Id, layer?.Stamps ?? Array.Empty<MiplStamp>(), ReadResults(layer, "CLONE", CloneResults)));
        }

        public override void RestoreCloneAndStamp(string cloneId)
        {
            if (cloneId != null && _stored.TryGetValue(cloneId, out object stored) && stored is StoredStamps stamps && Find(stamps.LayerId) is { } layer)
            {
                layer.Stamps = stamps.Stamps;
                SetResults(layer, stamps.EditId, "CLONE", CloneResults, stamps.Results);
            }
        }

        /// <summary>
        /// What the layer in erase mode has erased, with the result it set on its current edit, which a
        /// restore sets back on that edit while it is the layer's.
        /// </summary>
        public override string StoreErase()
        {
            MiplLayer layer = Find(_erasingLayerId);
            return Store(new StoredErase(layer?.Id, layer?.GetCurrentEdit().Id, layer?.Erased ?? Array.Empty<MiplErased>(), ReadResults(layer, "ERASE", EraseResults)));
        }

        public override void RestoreErase(string eraseId)
        {
            if (eraseId != null && _stored.TryGetValue(eraseId, out object stored) && stored is StoredErase erase && Find(erase.LayerId) is { } layer)
            {
                layer.Erased = erase.Erased;
                SetResults(layer, erase.EditId, "ERASE", EraseResults, erase.Results);
            }
        }

        private static float[] ReadResults(MiplLayer layer, string effect, string[] names)
        {
            List<IParameter> parameters = layer?.GetParametersForCurrentEdit().GetValueOrDefault(effect);
            return names.Select(name => parameters?.FirstOrDefault(p => p.GetName() == name)?.GetValue() ?? mipl.EffectDefaults.Get(effect, name)).ToArray();
        }

        private static void SetResults(MiplLayer layer, string editId, string effect, string[] names, float[] values)
        {
            for (int i = 0; i < names.Length; i++)
                layer.SetEditEffectParameter(layer.FindEdit(editId), effect, names[i], values[i], null);
        }
    }
}
