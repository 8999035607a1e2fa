/*
 * Maps each filter group to the ordered list of filter types it contains. The table is built once
 * in the constructor from one static helper per group and kept for the provider's lifetime;
 * lookups read it without rebuilding it. Six groups are registered: Tools, Portrait, Essentials,
 * Creative, Professional and Modified.
 */
using System.Collections.Generic;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Enums;

namespace Luminar.RightPanel.Filters
{
    public class FiltersIdentifiersProvider : IFiltersIdentifiersProvider
    {
        /// <summary>
        /// Filled only in the constructor; the lists it holds are the same instances handed to
        /// callers.
        /// </summary>
        private readonly Dictionary<FilterGroupType, List<FilterType>> _filtersGroups;

        #region Constructor

        public FiltersIdentifiersProvider()
        {
            _filtersGroups = GetFiltersGroups();
        }

        #endregion

        #region IFiltersIdentifiersProvider

        /// <summary>
        /// Returns the stored list itself, not a copy, so a caller that adds or removes items
        /// changes what every later caller sees. A group missing from the table makes the
        /// dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public List<FilterType> GetFilterIdentifiers(FilterGroupType groupType)
        {
            return _filtersGroups[groupType];
        }

        #endregion

        #region Private

        /// <summary>
        /// The collection initializer calls Add for each pair, so listing one group twice would
        /// throw while the provider is being constructed. Each helper returns a new list, so no two
        /// groups share an instance.
        /// </summary>
        private static Dictionary<FilterGroupType, List<FilterType>> GetFiltersGroups()
        {
            return new Dictionary<FilterGroupType, List<FilterType>>
            {
                {FilterGroupType.Tools, GetToolsFilterIdentifiers() },
                {FilterGroupType.Portrait, GetPortraitIdentifiers() },
                {FilterGroupType.Essentials, GetEssentialsFilterIdentifiers() },
                {FilterGroupType.Creative, GetCreativeFilterIdentifiers() },
                {FilterGroupType.Professional, GetProFilterIdentifiers() },
                {FilterGroupType.Modified, GetModifiedFilterIdentifiers()}
            };
        }

        /// <summary>
        /// Tools has a single entry, crop.
        /// </summary>
        private static List<FilterType> GetToolsFilterIdentifiers()
        {
            return new List<FilterType>()
            {
                FilterType.Crop
            };
        }

        /// <summary>
        /// Nine entries; callers receive them in this order.
        /// </summary>
        private static List<FilterType> GetEssentialsFilterIdentifiers()
        {
            return new List<FilterType>()
            {
                FilterType.AmbianceAdvanced,
                FilterType.BoostBasic,
                FilterType.BoostHsl,
                FilterType.BoostPhotoEnhance,
                FilterType.Enhance,
                FilterType.LocalContrast,
                FilterType.Splits,
                FilterType.Tune,
                FilterType.WhiteBalance
            };
        }

        private static List<FilterType> GetCreativeFilterIdentifiers()
        {
            return new List<FilterType>()
            {
                FilterType.ArtPortrait,
                FilterType.ArtisticRenderer,
                FilterType.FilmCurve,
                FilterType.Bokeh,
                FilterType.BorderGlow,
                FilterType.Colorize,
                FilterType.Duotone,
                FilterType.GlowPostLayer,
                FilterType.LensBlur,
                FilterType.LightPosition
            };
        }

        private static List<FilterType> GetPortraitIdentifiers()
        {
            return new List<FilterType>()
            {
                FilterType.Airbrush,
                FilterType.HazeRemoval,
                FilterType.SharpenStrength,
                FilterType.Supersharpen
            };
        }

        /// <summary>
        /// Five entries for the Professional group. This group, Essentials, Creative and Portrait
        /// are the four that FilterIconsColorProvider shades with a gradient.
        /// </summary>
        private static List<FilterType> GetProFilterIdentifiers()
        {
            return new List<FilterType>()
            {
                FilterType.BW,
                FilterType.ChannelMixer,
                FilterType.Curves,
                FilterType.Extractor,
                FilterType.LayerBlender
            };
        }

        /// <summary>
        /// The largest group, with thirty-four entries, none of which appears in the other five
        /// lists.
        /// </summary>
        private static List<FilterType> GetModifiedFilterIdentifiers()
        {
            return new List<FilterType>()
            {
                FilterType.Vignette,
                FilterType.Denoise,
                FilterType.ArtisticTransfer,
                FilterType.DetachColors,
                FilterType.HorizontalDistortionCorrection,
                FilterType.Shadow,
                FilterType.Texturizer,
                FilterType.FocalPlane,
                FilterType.Watermark,
                FilterType.LightLocator,
                FilterType.Mask,
                FilterType.Light,
                FilterType.RemoveHotPixels,
                FilterType.ObjectBasedStraighten,
                FilterType.Flare,
                FilterType.Healing,
                FilterType.LightEnhance,
                FilterType.SmartPerspective,
                FilterType.Straighten,
                FilterType.ColorSplit,
                FilterType.Sharpen,
                FilterType.Sharpness,
                FilterType.WideAngleDistortionCorrection,
                FilterType.StructureAdvanced,
                FilterType.SkyDarker,
                FilterType.Linear,
                FilterType.Parametric,
                FilterType.CurveSoul,
                FilterType.CurveSoulVolume,
                FilterType.Grain,
                FilterType.Matte,
                FilterType.Orton,
                FilterType.SoftFocus,
                FilterType.Polarizing
            };
        }

        #endregion
    }
}
