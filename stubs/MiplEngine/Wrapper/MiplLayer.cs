// Stand-in for the engine wrapper's layer and edits (part of the image engine's wrapper, not rebuilt):
// it keeps what is set on a layer (opacity, blend mode, transform, its edits and their effect
// parameters, each with its effect's own default) and gives it back; nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Base.Parameters;
using Common.ImageProcessing.Primitives;

namespace MiplWrapper
{
    /// <summary>
    /// An effect parameter as the engine gives it back, with its effect's default value.
    /// </summary>
    public sealed class MiplEditParameter(string name, float value, object optionalData, float defaultValue) : IParameter
    {
        public string GetName() => name;
        public float GetValue() => value;
        public object GetOptionalData() => optionalData;
        public float GetDefaultValue() => defaultValue;
    }

    /// <summary>
    /// An edit of a layer: one tool's effects and the parameters set on them.
    /// </summary>
    public sealed partial class MiplEdit : IEdit
    {
        internal readonly Dictionary<string, Dictionary<string, MiplEditParameter>> Effects = new();

        public MiplEdit(string name, IEnumerable<string> effectIds)
        {
            Name = name;
            foreach (string effectId in effectIds ?? Enumerable.Empty<string>())
                Effects[effectId] = new Dictionary<string, MiplEditParameter>();
        }

        public string Id { get; private init; } = Guid.NewGuid().ToString();
        public string Name { get; }
        public bool IsCurrent { get; internal set; }
        public bool HasMask { get; internal set; }
        // Strokes and masks are changes too.
        public bool IsReseted => !HasMask && Effects.Values.All(parameters => parameters.Values.All(p => p.GetValue() == p.GetDefaultValue()));
        public bool IsLocked { get; internal set; }
        public bool IsEnabled { get; internal set; } = true;
        public IReadOnlyCollection<PrettyName> PrettyNames => Effects.Keys.Select(effect => new PrettyName(effect, Name)).ToList();

        internal Dictionary<string, List<IParameter>> GetParameters() =>
            Effects.ToDictionary(pair => pair.Key, pair => pair.Value.Values.Cast<IParameter>().ToList());

        internal MiplEdit Copy(bool keepId)
        {
            var copy = new MiplEdit(Name, Effects.Keys) { Id = keepId ? Id : Guid.NewGuid().ToString(), IsCurrent = IsCurrent, HasMask = HasMask, IsLocked = IsLocked, IsEnabled = IsEnabled };
            foreach (var effect in Effects)
                copy.Effects[effect.Key] = new Dictionary<string, MiplEditParameter>(effect.Value);
            CopyMasksTo(copy);
            return copy;
        }
    }

    /// <summary>
    /// A layer of a composer's document.
    /// </summary>
    public sealed partial class MiplLayer : BaseLayer
    {
        private readonly MiplComposer _composer;
        private readonly Dictionary<string, (List<MiplEdit> Edits, MiplEdit Current)> _storedEdits = new();
        private readonly Dictionary<string, MiplEdit> _removedEdits = new();
        private readonly Dictionary<string, MiplLayer> _storedProperties = new();
        private List<MiplEdit> _edits = new();
        private MiplEdit _current;
        // The current edit while no tool's edit is: an edit of no tool.
        private readonly MiplEdit _noEdit = new MiplEdit(string.Empty, null);
        private string _id = Guid.NewGuid().ToString();

        internal MiplLayer(MiplComposer composer, string imagePath, IntSize size, float opacity, IMiplBlendMode blendMode, ScaleMode scaleMode)
        {
            _composer = composer;
            ImagePath = imagePath;
            Size = size;
            Opacity = opacity;
            BlendMode = blendMode;
            ScaleMode = scaleMode;
        }

        internal string ImagePath { get; }
        internal IntSize Size { get; }
        internal float Opacity { get; private set; }
        internal IMiplBlendMode BlendMode { get; private set; }
        internal ScaleMode ScaleMode { get; private set; }
        internal MatrixData Transform { get; private set; }
        internal bool IsEnabled { get; private set; } = true;
        internal bool FlippedHorizontally { get; private set; }
        internal bool FlippedVertically { get; private set; }

        public override string Id => _id;
        public override bool IsMonochrome => false;

        internal MiplLayer Copy(bool keepId)
        {
            var copy = (MiplLayer)MemberwiseClone();
            copy._id = keepId ? _id : Guid.NewGuid().ToString();
            (copy._edits, copy._current) = CopyEdits(_edits, _current, keepId);
            CopyMasksTo(copy);
            return copy;
        }

        // What was current stays current, an edit outside the list (the values set since the last finish) too.
        private static (List<MiplEdit> Edits, MiplEdit Current) CopyEdits(List<MiplEdit> edits, MiplEdit current, bool keepId)
        {
            var copies = edits.Select(edit => edit.Copy(keepId)).ToList();
            int index = edits.IndexOf(current);
            return (copies, index >= 0 ? copies[index] : current?.Copy(keepId));
        }

        public override IEdit CreateEdit(ToolDescription toolDescription)
        {
            var edit = new MiplEdit(toolDescription.ToolName, toolDescription.EffectIds);
            // The values set since the current edit was finished are the new edit's, those of its own effects.
            if (_current != null && !_edits.Contains(_current))
                foreach (var effect in _current.Effects.Where(effect => edit.Effects.ContainsKey(effect.Key))) edit.Effects[effect.Key] = effect.Value;
            _edits.Add(edit);
            SetCurrent(edit);
            RaiseAddEditStatusChanged((int)ProcessingStatusEnum.Finish, toolDescription.ToolName);
            return edit;
        }

        private void SetCurrent(MiplEdit edit)
        {
            _edits.ForEach(e => e.IsCurrent = e == edit);
            _current = edit;
        }

        /// <summary>
        /// Ends the current edit: none of the layer's edits is current, and the values set from now
        /// on go to a new edit that is none of them, under the ended edit's tool name (so the layer's
        /// edits don't count as discarded), until an edit is made or chosen. Such an edit is already
        /// ended: it keeps its values for the next edit made.
        /// </summary>
        internal void FinishCurrentEdit()
        {
            if (_current != null && !_edits.Contains(_current)) return;
            string toolName = _current?.Name ?? string.Empty;
            SetCurrent(null);
            _current = new MiplEdit(toolName, null);
        }

        public override void Disable() => IsEnabled = false;
        public override void Enable() => IsEnabled = true;
        public override void DisableCurrentEdit() { if (_current != null) _current.IsEnabled = false; }
        public override void EnableCurrentEdit() { if (_current != null) _current.IsEnabled = true; }
        public override void Dispose() { }
        public override void FlipHorizontally() => FlippedHorizontally = !FlippedHorizontally;
        public override void FlipVertically() => FlippedVertically = !FlippedVertically;
        public override IMiplBlendMode GetBlendMode() => BlendMode;
        public override IEdit GetCurrentEdit() => _current ?? _noEdit;
        public override bool GetCurrentEditHasMask() => _current?.HasMask ?? false;
        public override MatrixData GetDefaultTransform() => new MatrixData();
        public override bool GetCurrentEditHasDefaultParameters() => _current?.IsReseted ?? true;
        public override bool GetEditHasDefaultParameters(string editId) => _edits.FirstOrDefault(e => e.Id == editId)?.IsReseted ?? true;
        public override Dictionary<string, List<IParameter>> GetEditParameters(string editId) =>
            _edits.FirstOrDefault(e => e.Id == editId)?.GetParameters() ?? new Dictionary<string, List<IParameter>>();
        public override IReadOnlyCollection<IEdit> GetEdits() => _edits.ToList();
        public override float GetOpacity() => Opacity;
        public override ScaleMode GetOriginalScaleMode() => ScaleMode;
        public override Dictionary<string, List<IParameter>> GetParametersForCurrentEdit() =>
            _current?.GetParameters() ?? new Dictionary<string, List<IParameter>>();
        public override IntSize GetSize() => Size;
        public override MatrixData GetTransform() => Transform ?? GetDefaultTransform();
        public override bool HasDefaultProperties() => Opacity == 1 && Transform == null && !FlippedHorizontally && !FlippedVertically;
        public override void Remove() => _composer.RemoveLayer(Id);

        public override void RemoveCurrentEdit()
        {
            if (_current == null) return;
            _removedEdits[_current.Id] = _current;
            _edits.Remove(_current);
            // The other edits stay live: the current edit is an ended one, as a finish leaves it.
            _current = new MiplEdit(_current.Name, null);
        }

        // Each parameter stays, at its effect's default.
        public override void ResetCurrentEdit()
        {
            foreach (var parameters in _current?.Effects.Values ?? Enumerable.Empty<Dictionary<string, MiplEditParameter>>())
                foreach (MiplEditParameter p in parameters.Values.ToList())
                    parameters[p.GetName()] = new MiplEditParameter(p.GetName(), p.GetDefaultValue(), null, p.GetDefaultValue());
        }

        public override string StoreCurrentEdit()
        {
            if (_current == null) return null;
            string id = Guid.NewGuid().ToString();
            _removedEdits[id] = _current.Copy(true);
            return id;
        }

        public override void ResetEditCollection() { _edits = new List<MiplEdit>(); _current = null; }

        public override void RestoreEditCollection(string editCollectionId)
        {
            if (editCollectionId == null || !_storedEdits.TryGetValue(editCollectionId, out var edits)) return;
            (_edits, _current) = CopyEdits(edits.Edits, edits.Current, true);
        }

        public override string StoreEditCollection()
        {
            string id = Guid.NewGuid().ToString();
            _storedEdits[id] = CopyEdits(_edits, _current, true);
            return id;
        }

        public override Task<bool> RestoreCurrentEditAsync(string editId)
        {
            if (editId == null || !_removedEdits.TryGetValue(editId, out MiplEdit stored)) return Task.FromResult(false);
            MiplEdit edit = stored.Copy(true);
            int index = _edits.FindIndex(e => e.Id == edit.Id);
            // An edit that was none of the layer's when stored (an ended one: only a listed edit is
            // ever current) comes back as the current ended edit, not as a row.
            if (index >= 0) _edits[index] = edit; else if (edit.IsCurrent) _edits.Add(edit);
            SetCurrent(edit);
            RaiseCurrentEditStatusChanged((int)ProcessingStatusEnum.Finish);
            return Task.FromResult(true);
        }

        public override void ResurrectAndApplyEdit(string editId)
        {
            if (editId == null || !_removedEdits.TryGetValue(editId, out MiplEdit edit) || _edits.Contains(edit)) return;
            _edits.Add(edit);
            SetCurrent(edit);
        }

        public override void RemoveInactiveEdits() => _edits.RemoveAll(edit => !edit.IsEnabled);
        public override void ResetLayerProperties() { Opacity = 1; Transform = null; FlippedHorizontally = FlippedVertically = false; Mask = new MiplMask(); }

        /// <summary>
        /// The layer's own mask is kept as a copy: it is painted in place.
        /// </summary>
        public override string StoreLayerProperties()
        {
            string id = Guid.NewGuid().ToString();
            MiplLayer stored = _storedProperties[id] = (MiplLayer)MemberwiseClone();
            stored.Mask = Mask.Copy();
            return id;
        }

        public override void RestoreLayerProperties(string storedLayerPropertiesId)
        {
            if (storedLayerPropertiesId == null || !_storedProperties.TryGetValue(storedLayerPropertiesId, out MiplLayer stored)) return;
            Opacity = stored.Opacity; BlendMode = stored.BlendMode; ScaleMode = stored.ScaleMode; Transform = stored.Transform;
            FlippedHorizontally = stored.FlippedHorizontally; FlippedVertically = stored.FlippedVertically; Mask = stored.Mask.Copy();
        }

        public override void SetAutoScale(ScaleMode scaleMode) => ScaleMode = scaleMode;
        public override void SetBlendMode(IMiplBlendMode miplBlendMode) => BlendMode = miplBlendMode;

        public override void SetCurrentEdit(string editId)
        {
            SetCurrent(_edits.FirstOrDefault(e => e.Id == editId));
            RaiseCurrentEditStatusChanged((int)ProcessingStatusEnum.Finish);
        }

        public override void SetCurrentEditEffectParameter(string effectName, string paramName, float value, object optionalData) =>
            SetEditEffectParameter(_current, effectName, paramName, value, optionalData);

        internal void SetEditEffectParameter(MiplEdit edit, string effectName, string paramName, float value, object optionalData)
        {
            if (edit == null) return;
            if (!edit.Effects.TryGetValue(effectName, out var parameters))
                edit.Effects[effectName] = parameters = new Dictionary<string, MiplEditParameter>();
            parameters[paramName] = new MiplEditParameter(paramName, value, optionalData, mipl.EffectDefaults.Get(effectName, paramName));
            RaiseToolProcessingStatusChanged((int)ProcessingStatusEnum.Finish, edit.Name);
        }

        public override void SetCurrentEditEffectParameters(List<Tuple<string, string, float>> parameters)
        {
            foreach (var (effect, name, value) in parameters)
                SetCurrentEditEffectParameter(effect, name, value, null);
        }

        public override void SetOpacity(float opacity) => Opacity = opacity;
        public override void SetTransform(MatrixData matrixData) => Transform = matrixData;

        public override void ObtainAutoDevelopParameters() => _composer.Answer(() => RaiseAutoDevelopObtained(new Dictionary<string, List<IParameter>>()));
    }
}
