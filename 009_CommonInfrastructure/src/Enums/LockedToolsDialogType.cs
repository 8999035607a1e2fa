namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// Where the locked tools dialog is asked from.
    /// </summary>
    public enum LockedToolsDialogType
    {
        DevelopAdjustments,
        Export,
        Preset,
        SyncAdjustment
    }
}
