/*
 * Immutable category of adjustment entries with a name and a hidden flag; the entry list is stored
 * by reference, so its contents can still change.
 */
using System.Collections.Generic;

namespace Common.Core.DataModels
{
    public class CategoryInfo
    {
        public CategoryInfo(string name, bool isHidden, List<AdjustmentLayerInfo> _adjustmentLayersInfo)
        {
            Name = name;
            IsHidden = isHidden;
            AdjustmentLayersInfo = _adjustmentLayersInfo;
        }

        public string Name { get; }

        public bool IsHidden { get; }

        public List<AdjustmentLayerInfo> AdjustmentLayersInfo { get; }
    }
}
