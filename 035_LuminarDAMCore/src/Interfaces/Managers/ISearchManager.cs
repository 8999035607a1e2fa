namespace Luminar.DAM.Core.Interfaces.Managers
{
    /// <summary>
    /// The catalogue's search, which the main content holds.
    /// </summary>
    public interface ISearchManager
    {
    }
}
