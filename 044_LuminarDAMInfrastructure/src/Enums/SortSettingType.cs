/*
 * What a sort setting belongs to: a folder, an album or a smart album, or None.
 */
using System.ComponentModel;

namespace Luminar.DAM.Infrastructure.Enums;

public enum SortSettingType
{
    None,
    
    [Description("Folder")]
    Folder,

    [Description("Album")]
    Album,

    [Description("Smart Album")]
    SmartAlbumSortSettings,
}
