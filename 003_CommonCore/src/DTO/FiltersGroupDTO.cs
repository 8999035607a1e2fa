using System.Collections.Generic;
using System.Linq;
using Common.Core.Interfaces.Filters;

namespace Common.Core.DTO
{
    /// <summary>
    /// The filters of a layer or of a preset, with the preset's identity, group and amount.
    /// </summary>
    public class FiltersGroupDTO : IFiltersGroupDTO, IFiltersGroupMIPL
    {
        /// <summary>
        /// Id of the layer group the filters belong to.
        /// </summary>
        public uint ID { get; set; }

        /// <summary>
        /// Id of the preset group.
        /// </summary>
        public int IdGroup { get; set; }

        public string Name { get; set; }

        public double Amount { get; set; } = 1.0;

        public List<IFilterDTO> Filters { get; set; } = new List<IFilterDTO>();

        public string Uuid { get; set; }

        /// <summary>
        /// Id of the preset last applied to the layer; null when none is recorded.
        /// </summary>
        public string LastAppliedPresetUuid { get; set; }

        public bool IsFavorite { get; set; }

        public string PresetFilePath { get; set; }

        public bool IsCompositePreset { get; set; }

        public uint LayerID { get; set; }

        public string GroupIdentifier { get; set; }

        public byte Priority { get; set; }

        /// <summary>
        /// A copy with copies of the filters, so that changing it leaves this group as it is.
        /// </summary>
        public IFiltersGroupDTO Clone()
        {
            var copy = (FiltersGroupDTO)MemberwiseClone();
            copy.Filters = Filters?.Select(filter => (IFilterDTO)filter.Clone()).ToList();
            return copy;
        }
    }
}
