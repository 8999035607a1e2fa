using System;
using System.ComponentModel;

namespace Luminar.DAM.Infrastructure.Enums
{
    /// <summary>
    /// Member values up to ResetFilters are sequential (0, 1, 2, 3...) rather than single bits, so
    /// a bitwise test would match members that share bits: Rating (4) shares bit 4 with
    /// CaptureDate (5). IsSet tells these members apart by equality.
    /// </summary>
    [Flags]
    public enum FilterTypeEnum
    {
        None = 0,
        [Description("All Photos")]
        AllPhotos,
        Flag,
        Edit,
        Rating,
        [Description("Capture Date")]
        CaptureDate,
        [Description("Edit Date")]
        EditDate,
        Camera,
        [Description("Focal Length")]
        FocalLength,
        [Description("ISO")]
        Iso,
        Aperture,
        [Description("Shutter Speed")]
        ShutterSpeed,
        [Description("File Format")]
        FileFormat,
        /// <summary>
        /// Several members share the "All" description, so display text alone cannot tell them
        /// apart.
        /// </summary>
        [Description("All")]
        AllEdit,
        Edited,
        Unedited,
        [Description("All")]
        AllFlags,
        [Description("Favorites")]
        Flagged,
        Rejected,
        Unmarked,
        [Description("All")]
        AllRating,
        [Description("None")]
        Unrated,
        [Description("5 Stars")]
        Stars5,
        [Description("4 Stars")]
        Stars4,
        [Description("3 Stars")]
        Stars3,
        [Description("2 Stars")]
        Stars2,
        [Description("1 Stars")]
        Stars1,
        [Description("All")]
        AllDate,
        Today,
        Yesterday,
        [Description("This Week")]        
        ThisWeek,
        [Description("Last Week")]
        LastWeek,
        [Description("This Month")]
        ThisMonth,
        [Description("Last Month")]
        LastMonth,
        [Description("This Year")]
        ThisYear,
        [Description("Last Year")]
        LastYear,
        [Description("No Data")]
        NoData,
        [Description("Enter Custom...")]
        Custom,
        [Description("All")]
        AllCameras,
        [Description("All")]
        AllIsos,
        [Description("All")]
        AllFocalLength,
        [Description("All")]
        AllApertures,
        [Description("All")]
        AllShutterSpeeds,
        [Description("All")]
        AllFormats,
        [Description("Reset Filters")]
        ResetFilters,
        /// <summary>
        /// The gallery header's filters, which combine: each is a bit of its own, above the
        /// sequential members; showing all is no bit at all.
        /// </summary>
        DisplayAllFilter = None,
        FiveStarsFilter = 1 << 6,
        FourStarsFilter = 1 << 7,
        ThreeStarsFilter = 1 << 8,
        TwoStarsFilter = 1 << 9,
        OneStarFilter = 1 << 10,
        ZeroStarsFilter = 1 << 11,
        ColorRedFilter = 1 << 12,
        ColorYellowFilter = 1 << 13,
        ColorGreenFilter = 1 << 14,
        ColorBlueFilter = 1 << 15,
        ColorPurpleFilter = 1 << 16,
        ColorNoneFilter = 1 << 17,
        FlaggedFilter = 1 << 18,
        RejectedFilter = 1 << 19,
        UnflaggedFilter = 1 << 20,
        HasEditorChanges = 1 << 21,
        HasNoEditorChanges = 1 << 22,
        RawJpgPair = 1 << 23,
        SortType = 1 << 24,
        RawJpgTypeRaw = 1 << 25,
        RawJpgTypeJpeg = 1 << 26,
    }
}
