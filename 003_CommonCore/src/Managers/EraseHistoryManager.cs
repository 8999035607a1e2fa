namespace Common.Core.Managers
{
    /// <summary>
    /// The erase tool's undo and redo list.
    /// </summary>
    public class EraseHistoryManager : ActionHistoryManager
    {
    }
}
