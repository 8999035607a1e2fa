// Stand-in for the engine's document processor (part of the image engine, not rebuilt): it keeps
// what is set and renders the top image layer as it is, cut and scaled; no effect is applied.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Media;

namespace MiplWrapper
{
    /// <summary>
    /// The engine's processor of a document: its original image, its layers and their filters,
    /// effects, masks and settings, the crop, and the brush settings. Processings copy it to render
    /// the same document on several queues.
    /// The stand-in engine keeps all that is set and gives it back, and renders nothing: a render
    /// gives the topmost enabled image layer, or else the original, as it is, cut to the region and
    /// crop asked for and scaled to the size asked for.
    /// </summary>
    public class MiplImageProcessor
    {
        /// <summary>
        /// A layer, or a filter of a layer, as the engine holds it.
        /// </summary>
        private class LayerState
        {
            public uint Id;
            public uint? ParentId;
            public IMiplImage Image;
            public bool Enabled = true;
            public float Opacity = 1;
            public float FiltersAmount = 1;
            public MiplBlendMode BlendMode = MiplBlendMode.Normal;
            public ImageMappingModes MappingMode = ImageMappingModes.NoMappingMode;
            /// <summary>
            /// M11, M12, M21, M22, OffsetX, OffsetY; null for none.
            /// </summary>
            public double[] Transform;
            public List<byte> Mask;
            public readonly Dictionary<uint, EffectState> Effects = new Dictionary<uint, EffectState>();

            public LayerState Copy(IEnumerable<string> leftOutEffects)
            {
                var copy = (LayerState)MemberwiseClone();
                copy.Mask = Mask == null ? null : new List<byte>(Mask);
                copy.Effects.Clear();
                foreach (var effect in Effects.Where(pair => !leftOutEffects.Contains(pair.Value.Name)))
                {
                    copy.Effects[effect.Key] = effect.Value.Copy();
                }

                return copy;
            }
        }

        private class EffectState
        {
            public string Name;
            public readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();
            public readonly Dictionary<string, object> OptionalData = new Dictionary<string, object>();

            public EffectState Copy()
            {
                var copy = new EffectState { Name = Name };
                foreach (var pair in Parameters)
                {
                    copy.Parameters[pair.Key] = pair.Value;
                }

                foreach (var pair in OptionalData)
                {
                    copy.OptionalData[pair.Key] = pair.Value;
                }

                return copy;
            }
        }

        private readonly object _sync = new object();
        private List<LayerState> _layers = new List<LayerState>();
        private List<byte> _maskClipboard;

        public MiplImageData Original { get; private set; }

        /// <summary>
        /// The crop in pixels of the original image; empty for none.
        /// </summary>
        public Rectangle CropRect { get; set; }

        public double CropAngle { get; set; }

        public ImageOrientationEnum Orientation { get; set; } = ImageOrientationEnum.kMiplImageOrientationNormal;

        public BrushSettingWrapper BrushSetting { get; set; }

        public MaskSettingWrapper MaskSetting { get; set; }

        public BrushModeEnum BrushMode { get; set; }

        public bool ShowHotPixels { get; set; }

        public bool ShowColdPixels { get; set; }

        public OverlayPixelsTypeEnum OverlayPixelsType { get; set; }

        public void SetOriginal(MiplImageData original)
        {
            Original = original;
        }

        /// <summary>
        /// An independent copy, so that processings on other queues can render the same document.
        /// </summary>
        public MiplImageProcessor Copy()
        {
            return CopyForPreview(new List<string>());
        }

        /// <summary>
        /// A copy that leaves out the effects of the given names.
        /// </summary>
        public MiplImageProcessor CopyForPreview(List<string> noRenderEffectsNames)
        {
            lock (_sync)
            {
                var copy = (MiplImageProcessor)MemberwiseClone();
                copy._layers = _layers.Select(layer => layer.Copy(noRenderEffectsNames ?? new List<string>())).ToList();
                copy._maskClipboard = _maskClipboard == null ? null : new List<byte>(_maskClipboard);
                return copy;
            }
        }

        #region Layers

        /// <summary>
        /// Adds a layer after the given one (at the top when there is none), or a filter of the
        /// parent layer.
        /// </summary>
        public void AddLayer(uint id, IMiplImage image, uint? insertAfterId, uint? parentId, bool isFirstChild = false)
        {
            lock (_sync)
            {
                var layer = new LayerState { Id = id, Image = image, ParentId = parentId };
                int index;
                if (parentId.HasValue && _layers.Any(item => item.Id == parentId.Value))
                {
                    // A filter goes first among its layer's filters, or after the last of them.
                    index = _layers.FindIndex(item => item.Id == parentId.Value) + 1;
                    if (!isFirstChild)
                    {
                        while (index < _layers.Count && _layers[index].ParentId == parentId.Value)
                        {
                            index++;
                        }
                    }
                }
                else if (insertAfterId.HasValue && _layers.Any(item => item.Id == insertAfterId.Value))
                {
                    index = _layers.FindIndex(item => item.Id == insertAfterId.Value) + 1;
                }
                else
                {
                    index = _layers.Count;
                }

                _layers.Insert(index, layer);
            }
        }

        /// <summary>
        /// Removes the layer or filter with its filters.
        /// </summary>
        public void RemoveLayer(uint id)
        {
            lock (_sync)
            {
                _layers.RemoveAll(layer => layer.Id == id || layer.ParentId == id);
            }
        }

        /// <summary>
        /// Removes every layer above the given one.
        /// </summary>
        public void RemoveAllAboveLayer(uint id)
        {
            lock (_sync)
            {
                var index = _layers.FindIndex(layer => layer.Id == id);
                if (index >= 0)
                {
                    _layers.RemoveRange(index + 1, _layers.Count - index - 1);
                }
            }
        }

        /// <summary>
        /// Places the layer directly above the other one.
        /// </summary>
        public void MoveLayer(uint id, uint movedOverId)
        {
            lock (_sync)
            {
                var layer = _layers.FirstOrDefault(item => item.Id == id);
                if (layer == null || id == movedOverId)
                {
                    return;
                }

                _layers.Remove(layer);
                var index = _layers.FindIndex(item => item.Id == movedOverId);
                _layers.Insert(index + 1, layer);
            }
        }

        /// <summary>
        /// The layer's position among the layers, -1 when there is none of that id.
        /// </summary>
        public int GetLayerPosition(uint id)
        {
            lock (_sync)
            {
                return _layers.FindIndex(layer => layer.Id == id);
            }
        }

        /// <summary>
        /// 0 for a layer, one more for each filter it is nested in.
        /// </summary>
        public uint GetLayerLevel(uint id)
        {
            lock (_sync)
            {
                uint level = 0;
                for (var layer = Find(id); layer?.ParentId != null; layer = Find(layer.ParentId.Value))
                {
                    level++;
                }

                return level;
            }
        }

        public bool HasLayer(uint id)
        {
            lock (_sync)
            {
                return Find(id) != null;
            }
        }

        public IMiplImage GetLayerImage(uint id) => Get(id, layer => layer.Image);

        public bool IsLayerEnabled(uint id) => Get(id, layer => layer.Enabled);

        public void SetLayerEnabled(uint id, bool enabled) => Set(id, layer => layer.Enabled = enabled);

        public float GetLayerOpacity(uint id) => Get(id, layer => layer.Opacity);

        public void SetLayerOpacity(uint id, float opacity) => Set(id, layer => layer.Opacity = opacity);

        public float GetFiltersAmount(uint id) => Get(id, layer => layer.FiltersAmount);

        public void SetFiltersAmount(uint id, float amount) => Set(id, layer => layer.FiltersAmount = amount);

        public MiplBlendMode GetBlendMode(uint id) => Get(id, layer => layer.BlendMode);

        public void SetBlendMode(uint id, MiplBlendMode blendMode) => Set(id, layer => layer.BlendMode = blendMode);

        public ImageMappingModes GetImageMappingMode(uint id) => Get(id, layer => layer.MappingMode);

        public void SetImageMappingMode(uint id, ImageMappingModes mode) => Set(id, layer => layer.MappingMode = mode);

        public Matrix? GetTransformMatrix(uint id)
        {
            var values = Get(id, layer => layer.Transform);
            return values == null ? null : new Matrix(values[0], values[1], values[2], values[3], values[4], values[5]);
        }

        public void SetTransformMatrix(uint id, Matrix matrix)
        {
            var values = new[] { matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.OffsetX, matrix.OffsetY };
            Set(id, layer => layer.Transform = values);
        }

        #endregion

        #region Effects

        public void AddEffect(uint layerId, uint effectId, string effectName)
        {
            Set(layerId, layer => layer.Effects[effectId] = new EffectState { Name = effectName });
        }

        public void RemoveEffect(uint layerId, uint effectId)
        {
            Set(layerId, layer => layer.Effects.Remove(effectId));
        }

        public void SetEffectParameter(uint layerId, uint effectId, string name, float value)
        {
            Set(layerId, layer => GetEffect(layer, effectId).Parameters[name] = value);
        }

        public void SetParameterOptionalData(uint layerId, uint effectId, string name, object optionalData)
        {
            Set(layerId, layer => GetEffect(layer, effectId).OptionalData[name] = optionalData);
        }

        public object GetParameterOptionalData(uint layerId, uint effectId, string name)
        {
            return Get(layerId, layer => layer.Effects.TryGetValue(effectId, out var effect) && effect.OptionalData.TryGetValue(name, out var data) ? data : null);
        }

        /// <summary>
        /// The parameters set on the effect, with their values; the stand-in engine knows no
        /// defaults, so 0 stands for each.
        /// </summary>
        public List<IMiplParameter> GetEffectParameters(uint layerId, uint effectId)
        {
            return Get(layerId, layer => layer.Effects.TryGetValue(effectId, out var effect)
                ? effect.Parameters.Select(pair => (IMiplParameter)new MiplParameter(pair.Key, 0) { Value = pair.Value }).ToList()
                : new List<IMiplParameter>());
        }

        /// <summary>
        /// Forgets the values set on the filter's effects.
        /// </summary>
        public void ResetFilterParameters(uint filterId)
        {
            Set(filterId, layer =>
            {
                foreach (var effect in layer.Effects.Values)
                {
                    effect.Parameters.Clear();
                    effect.OptionalData.Clear();
                }
            });
        }

        private static EffectState GetEffect(LayerState layer, uint effectId)
        {
            if (!layer.Effects.TryGetValue(effectId, out var effect))
            {
                effect = layer.Effects[effectId] = new EffectState();
            }

            return effect;
        }

        #endregion

        #region Masks

        /// <summary>
        /// The layout's mask as packed data; null when it has none.
        /// </summary>
        public List<byte> GetMask(uint id) => Get(id, layer => layer.Mask == null ? null : new List<byte>(layer.Mask));

        public void SetMask(uint id, List<byte> mask) => Set(id, layer => layer.Mask = mask == null ? null : new List<byte>(mask));

        /// <summary>
        /// A mask of one value everywhere, from 0 (hides) to 1 (shows).
        /// </summary>
        public void CreateMaskWithSize(uint id, float value) => SetMask(id, new List<byte> { (byte)Math.Round(Math.Max(0, Math.Min(1, value)) * 255) });

        public void FillMask(uint id) => CreateMaskWithSize(id, 1);

        public void ClearMask(uint id) => CreateMaskWithSize(id, 0);

        public void RemoveMask(uint id) => SetMask(id, null);

        public void InvertMask(uint id)
        {
            Set(id, layer => layer.Mask = (layer.Mask ?? new List<byte> { 255 }).Select(value => (byte)(255 - value)).ToList());
        }

        public void CopyMask(uint id)
        {
            _maskClipboard = GetMask(id);
        }

        public void PasteMask(uint id)
        {
            if (_maskClipboard != null)
            {
                SetMask(id, _maskClipboard);
            }
        }

        /// <summary>
        /// How much of the mask hides nothing: an absent mask shows everything.
        /// </summary>
        public MiplMaskEmptyParameters GetMaskEmptyParameters(uint id)
        {
            var mask = GetMask(id);
            var empty = mask == null || mask.All(value => value == 255);
            return new MiplMaskEmptyParameters
            {
                IsMaskEmpty = empty,
                MaskEmptyPart = mask == null || mask.Count == 0 ? 1f : mask.Count(value => value == 255) / (float)mask.Count
            };
        }

        #endregion

        #region Render

        /// <summary>
        /// The image the document shows: the topmost enabled image layer, or the original.
        /// </summary>
        public MiplImageData GetResultImage()
        {
            lock (_sync)
            {
                var top = _layers.LastOrDefault(layer => layer.Enabled && layer.ParentId == null && layer.Image != null);
                return top != null ? top.Image.GetImageData() : Original;
            }
        }

        /// <summary>
        /// The result cut to the region, and to the crop when asked, and scaled to the size asked
        /// for; null before there is an image.
        /// </summary>
        public MiplImageData Render(ImageProcessorSettingsWrapper settings)
        {
            var image = GetResultImage();
            if (image == null)
            {
                return null;
            }

            var region = new Rectangle(0, 0, image.Width, image.Height);
            if (settings?.IsApplyCrop == true && !CropRect.IsEmpty)
            {
                region.Intersect(CropRect);
            }

            if (settings != null && !settings.ProcessingROI.IsEmpty)
            {
                var roi = settings.ProcessingROI;
                region.Intersect(new Rectangle(region.X + roi.X, region.Y + roi.Y, roi.Width, roi.Height));
            }

            var size = settings == null || settings.ProcessingSize.IsEmpty ? region.Size : settings.ProcessingSize;
            return Scale(image, region, size);
        }

        /// <summary>
        /// Nearest-neighbour copy of a region of the image into an image of the given size.
        /// </summary>
        public static MiplImageData Scale(MiplImageData image, Rectangle region, Size size)
        {
            if (region.Width <= 0 || region.Height <= 0 || size.Width <= 0 || size.Height <= 0)
            {
                return new MiplImageData(0, 0, Array.Empty<byte>());
            }

            var pixels = new byte[size.Width * size.Height * 4];
            for (var y = 0; y < size.Height; y++)
            {
                var sourceY = region.Y + y * region.Height / size.Height;
                for (var x = 0; x < size.Width; x++)
                {
                    var sourceX = region.X + x * region.Width / size.Width;
                    Buffer.BlockCopy(image.Pixels, (sourceY * image.Width + sourceX) * 4, pixels, (y * size.Width + x) * 4, 4);
                }
            }

            return new MiplImageData(size.Width, size.Height, pixels);
        }

        #endregion

        private LayerState Find(uint id) => _layers.FirstOrDefault(layer => layer.Id == id);

        private T Get<T>(uint id, Func<LayerState, T> read)
        {
            lock (_sync)
            {
                var layer = Find(id);
                return layer == null ? default : read(layer);
            }
        }

        private void Set(uint id, Action<LayerState> write)
        {
            lock (_sync)
            {
                var layer = Find(id);
                if (layer != null)
                {
                    write(layer);
                }
            }
        }
    }
}
