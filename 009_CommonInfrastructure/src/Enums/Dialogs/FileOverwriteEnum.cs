using System;

namespace Common.Infrastructure.Enums.Dialogs
{
    /// <summary>
    /// The answer to "the file already exists": replace, keep both or skip, and whether the answer
    /// holds for the files that follow. The duplicate alert names the same answers its own way.
    /// </summary>
    [Flags]
    public enum FileOverwriteEnum
    {
        DoNotApplyToAll = 0,
        NoActionSelected = DoNotApplyToAll,
        ApplyToAll = 1,
        DontAskAgain = ApplyToAll,
        Overwrite = 2,
        ReplaceFile = Overwrite,
        NotOverwrite = 4,
        KeepBothFiles = NotOverwrite,
        Cancel = 8,
        SkipFile = Cancel
    }
}
