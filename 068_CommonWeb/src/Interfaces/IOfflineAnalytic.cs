namespace Common.Web.Interfaces
{
    /// <summary>
    /// The analytics kept while the program is offline.
    /// </summary>
    public interface IOfflineAnalytic
    {
    }
}
