namespace Common.Core.Managers
{
    /// <summary>
    /// The luminosity mask tool's undo and redo list.
    /// </summary>
    public class LuminosityHistoryManager : ActionHistoryManager
    {
    }
}
