namespace Common.Infrastructure.Interfaces.Dialogs
{
    /// <summary>
    /// A file picker: shown modally, it gives back the chosen file.
    /// </summary>
    public interface IDialog
    {
        string FileName { get; }

        /// <summary>
        /// True when the user confirmed a file.
        /// </summary>
        bool? ShowDialog();
    }
}
