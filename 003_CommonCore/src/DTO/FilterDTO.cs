/*
 * Holds one filter of a layer with its effects, optional sub-filters, mask bytes and mask image,
 * opacity and blend settings. Two Guid tokens track change. State is renewed by ChangeState and
 * restored by SetStateFromHistory. MaskState does the same for the mask, with IsMaskCached false
 * after a fresh state and true after one taken from history. Clone makes new effect, sub-filter
 * and mask lists but shares ImageMask.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Enums;
using MiplWrapper;

namespace Common.Core.DTO
{
    /// <summary>
    /// A filter of a layer: its type, effects, sub-filters, mask and blending.
    /// </summary>
    public class FilterDTO : IFilterDTO, IFilterMIPL
    {
        /// <summary>
        /// Short form for a filter with parent id 0, parent layer 0 and not hidden.
        /// </summary>
        public FilterDTO(Filters filterType, string name, uint id)
            : this(filterType, name, id, 0, false, 0)
        {
        }

        public FilterDTO(Filters filterType, string name, uint id, uint parentID, bool isHidden, uint parentLayerID)
        {
            FilterType = filterType;
            Name = name;
            ID = id;
            ParentID = parentID;
            IsHidden = isHidden;
            ParentLayerID = parentLayerID;
            Effects = new List<IEffectDTO>();
            // Reset runs before the Guids are assigned. MaskState stays unset until
            // ChangeMaskState or SetMaskStateFromHistory is called.
            Reset();
            State = Guid.NewGuid();
            // HistoryId is assigned only here, so it stays fixed for the filter's life, and clones
            // share it.
            HistoryId = Guid.NewGuid();
        }

        public uint ID { get; }

        public string Name { get; }

        public Filters FilterType { get; }

        public uint ParentID { get; }

        public uint ParentLayerID { get; }

        public List<byte> Mask { get; set; }

        public BitmapSource ImageMask { get; set; }

        public double Opacity { get; set; }

        public MiplBlendMode BlendMode { get; set; }

        public bool IsBlendModeChanged { get; set; }

        public LayerEnabledEnum LayerEnabled { get; set; }

        public Guid State { get; private set; }

        public Guid MaskState { get; private set; }

        public bool IsMaskCached { get; private set; }

        public Guid HistoryId { get; private set; }

        public bool IsHidden { get; private set; }

        public List<IEffectDTO> Effects { get; set; }

        public IEffectDTO GetEffect(string paramName)
        {
            // Returns the first effect whose ParamName matches, or null when none matches or
            // Effects is null. Sub-filters are not searched.
            return Effects?.FirstOrDefault(effect => effect.ParamName == paramName);
        }

        public List<IEffectDTO> GetFullListEffects()
        {
            // Starts from a new list, so the result never aliases Effects, and a null Effects
            // counts as empty. Sub-filter effects follow recursively: with effects A and B and one
            // sub-filter holding C, the result is A, B, C.
            var effects = new List<IEffectDTO>(Effects ?? new List<IEffectDTO>());
            SubFilters?.ForEach(filter => effects.AddRange(filter.GetFullListEffects()));
            return effects;
        }

        public List<IFilterDTO> SubFilters { get; set; }

        public bool IsFilterWrapped { get; set; }

        public bool IsFilterUnchangeable { get; set; }

        /// <summary>
        /// The group of the layer the filter belongs to.
        /// </summary>
        public IFiltersGroupMIPL Parent => new FiltersGroupDTO { LayerID = ParentLayerID };

        /// <summary>
        /// Back to full opacity, normal blending and enabled.
        /// </summary>
        public void Reset()
        {
            Opacity = 1.0;
            BlendMode = MiplBlendMode.Normal;
            IsBlendModeChanged = false;
            LayerEnabled = LayerEnabledEnum.Default;
        }

        public void ChangeState()
        {
            // Comparing two State values tells whether a change happened between them.
            State = Guid.NewGuid();
        }

        public void ChangeMaskState()
        {
            MaskState = Guid.NewGuid();
            // A new mask state clears the cached flag until SetMaskCachedFlag is called.
            IsMaskCached = false;
        }

        public void SetStateFromHistory(Guid guid)
        {
            State = guid;
        }

        public void SetMaskStateFromHistory(Guid guid)
        {
            MaskState = guid;
            IsMaskCached = true;
        }

        public void SetMaskCachedFlag()
        {
            IsMaskCached = true;
        }

        public void SetIsHiddenFilter(bool isHidden)
        {
            IsHidden = isHidden;
        }

        /// <summary>
        /// A copy with copies of the effects and sub-filters.
        /// </summary>
        public object Clone()
        {
            var copy = (FilterDTO)MemberwiseClone();
            // Each effect and sub-filter is cloned through its own Clone. ImageMask and the scalar
            // members come from MemberwiseClone.
            copy.Effects = Effects?.Select(effect => (IEffectDTO)effect.Clone()).ToList();
            copy.SubFilters = SubFilters?.Select(filter => (IFilterDTO)filter.Clone()).ToList();
            copy.Mask = Mask == null ? null : new List<byte>(Mask);
            return copy;
        }
    }
}
