/*
 * Backup frequency choices; the minutes in the descriptions match GetBackupInterval.
 */
using System.ComponentModel;

namespace Luminar.DAM.Infrastructure.Enums;

public enum BackupFrequencyEnum
{
    [Description("Once per session")]
    OncePerSession = 0,

    [Description("Once per 60m")]
    Rarely,

    [Description("Once per 20m")]
    Normal,

    [Description("Once per 5m")]
    Often
}
