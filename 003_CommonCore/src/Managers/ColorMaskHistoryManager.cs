namespace Common.Core.Managers
{
    /// <summary>
    /// The colour selection mask tool's undo and redo list.
    /// </summary>
    public class ColorMaskHistoryManager : ActionHistoryManager
    {
    }
}
