namespace Common.Infrastructure.Interfaces.Dialogs
{
    /// <summary>
    /// A file picker that may give back several files.
    /// </summary>
    public interface IOpenDialog : IDialog
    {
        bool Multiselect { get; set; }

        string[] FileNames { get; }
    }
}
