namespace Common.Infrastructure.Interfaces.History
{
    /// <summary>
    /// Gives the name an undo-history step shows.
    /// </summary>
    public interface IHistoryNameBuilder
    {
        string GetStepName();
    }
}
