/*
 * How imported images are placed in folders: one folder, the source's structure, or date folders
 * by year/month/day or by year/month.
 */
using System.ComponentModel;

namespace Luminar.DAM.Infrastructure.Enums.Import;

public enum OrganizeFoldersType
{
    [Description("Into One Folder")]
    IntoOneFolder,

    [Description("Keep Existing File Structure")]
    KeepExistingFileStructure,

    [Description("Year/Month/Day")]
    YearMonthDay,

    [Description("Year/Month")]
    YearMonth
}
