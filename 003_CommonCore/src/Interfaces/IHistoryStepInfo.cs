namespace Common.Core.Interfaces
{
    /// <summary>
    /// A history step as the history list shows it.
    /// </summary>
    public interface IHistoryStepInfo
    {
        string Guid { get; }

        string Name { get; }
    }
}
