/*
 * Fields that photos can be sorted by; the descriptions are display text.
 */
using System.ComponentModel;

namespace Luminar.DAM.Infrastructure.Enums;

public enum SortTypeEnum
{
    [Description("Deletion Date")]
    DeletionDate,

    [Description("Capture Time")]
    CaptureTime,

    [Description("Edit Time")]
    EditTime,

    [Description("Flag")]
    Flag,

    [Description("Rating")]
    Rating,

    [Description("File Name")]
    FileName,

    [Description("File Type")]
    FileType,

    [Description("File Size")]
    FileSize,
    
    [Description("By Date Added")]
    ByDateAdded,
    
    [Description("Search Index")]
    BySearchIndex,

    Relevance,

    [Description("Image Quality")]
    ByImagesQuality,

    /// <summary>
    /// Members take implicit values in declaration order, so inserting one here shifts the values
    /// of VideoDuration and VideoFrameRate. Unknown is an alias of None.
    /// </summary>
    None,
    [Description("Duration")]
    VideoDuration,
    [Description("Frame Rate")]
    VideoFrameRate,
    // No sort, as the photo sort menu names it.
    Unknown = None,
}
