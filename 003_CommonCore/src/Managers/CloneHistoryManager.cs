namespace Common.Core.Managers
{
    /// <summary>
    /// The clone and stamp tool's undo and redo list.
    /// </summary>
    public class CloneHistoryManager : ActionHistoryManager
    {
    }
}
