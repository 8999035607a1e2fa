namespace Common.Core.Managers
{
    /// <summary>
    /// The crop tool's undo and redo list.
    /// </summary>
    public class CropHistoryManager : ActionHistoryManager
    {
    }
}
