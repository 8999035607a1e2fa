namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// The smart search's indexing of the catalogue's images; the main content view model hands it
    /// to the search, and no caller uses a member of it.
    /// </summary>
    public interface ISmartSearchModel
    {
    }
}
