namespace Common.Infrastructure.Enums.Dialogs
{
    /// <summary>
    /// What the user chose in the dialog shown when a catalogue can't be opened.
    /// </summary>
    public enum RestoreFromBackupDialogButton
    {
        Close,
        Browse,
        Create,
        SelectBackup,

        /// <summary>
        /// The same choices under the names the dialog's view model uses.
        /// </summary>
        Cancel = Close,
        OpenCatalog = Browse,
        New = Create,
        Restore = SelectBackup
    }
}
