/*
 * Describes one adjustment entry of a filter catalogue: display data, before and after preview
 * bitmaps, nested child entries, and three effect lists. GetEffects picks one of these lists for a
 * given layer type and raw state. The lists are stored as IEffectDTO but handed out as new lists
 * of EffectDTO, so a caller can change the returned list without touching the stored one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using Common.Core.DTO;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Enums;

namespace Common.Core.DataModels
{
    public class AdjustmentLayerInfo
    {
        public AdjustmentLayerInfo(string infoImageName, string infoDescription, string identifier, string name, string nameRaw,
            Infrastructure.Enums.Filters filterType, BitmapSource imageBefore, BitmapSource imageAfter,
            List<IEffectDTO> effects, List<IEffectDTO> imgEffects, List<IEffectDTO> rawEffects,
            List<AdjustmentLayerInfo> child)
        {
            InfoImageName = infoImageName;
            InfoDescription = infoDescription;
            Identifier = identifier;
            FilterType = filterType;
            Name = name;
            NameRaw = nameRaw;
            ImageBefore = imageBefore;
            ImageAfter = imageAfter;
            // The three effect lists are kept by reference, not copied, so later changes to the
            // lists passed in show through GetEffects.
            _effects = effects;
            _imgEffects = imgEffects;
            _rawEffects = rawEffects;
            Child = child;
        }

        public string InfoImageName { get; }

        public string InfoDescription { get; }

        public string Identifier { get; }

        public string Name { get; }

        public string NameRaw { get; }

        public Infrastructure.Enums.Filters FilterType { get; }

        public BitmapSource ImageBefore { get; set; }

        public BitmapSource ImageAfter { get; set; }

        private List<IEffectDTO> _effects { get; }

        private List<IEffectDTO> _imgEffects { get; }

        private List<IEffectDTO> _rawEffects { get; }

        public List<AdjustmentLayerInfo> Child { get; }

        /// <summary>
        /// True when the raw-specific list has entries.
        /// </summary>
        public Boolean IsRawSpecificFilter()
        {
            return _rawEffects?.Count != 0;
        }

        /// <summary>
        /// Chooses a list by layer type and raw state. The Cast treats each element as EffectDTO,
        /// and ToList throws InvalidCastException if any element is another IEffectDTO
        /// implementation.
        /// </summary>
        public List<EffectDTO> GetEffects(LayerTypeEnum layerTypeEnum, Boolean isRaw = false)
        {
            switch (layerTypeEnum)
            {
                case LayerTypeEnum.Image:
                {
                    // For a raw image the order is the raw list, then the image list, then the
                    // general list. For example, an empty raw list and two image effects return
                    // the two image effects.
                    if (isRaw)
                    {
                        if (_rawEffects.Count > 0)
                            return _rawEffects.Cast<EffectDTO>().ToList();
                        if (_imgEffects.Count > 0)
                            return _imgEffects.Cast<EffectDTO>().ToList();
                    }
                    else
                    {
                        if (_imgEffects.Count > 0)
                            return _imgEffects.Cast<EffectDTO>().ToList();
                    }

                    return _effects.Cast<EffectDTO>().ToList();
                }

                case LayerTypeEnum.Adjustment:
                    return _effects.Cast<EffectDTO>().ToList();

                // Layer types other than Image and Adjustment get null, not an empty list.
                default:
                    return null;
            }
        }
    }
}
