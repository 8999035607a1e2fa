namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// Whether the catalog database was updated in this session.
    /// </summary>
    public interface IDBUpdateTracker
    {
        bool DBUpdatedInCurrentSession { get; set; }
    }
}
