namespace Common.Infrastructure.Interfaces.Dialogs
{
    /// <summary>
    /// Tells the user that the catalogue was not found and lets them create a new one, choose
    /// another or quit.
    /// </summary>
    public interface ICatalogDialog
    {
        /// <summary>
        /// The path of the catalogue to open instead, or null when the user quits.
        /// </summary>
        string ShowCatalogWasNotFoundDialog(string catalogPath);
    }
}
