namespace Common.Files.Constants
{
    /// <summary>
    /// Texts of the open file dialogs' filters.
    /// </summary>
    public static class OpenFileDialogConsts
    {
        public const string AllSupportExtensionsText = "All supported files";
    }
}
