namespace Common.Core
{
    /// <summary>
    /// Told when an undo or redo of a tool's local history has moved to another step; tools whose
    /// steps carry more derive from it.
    /// </summary>
    public class LocalHistoryStepEventArgs : System.EventArgs
    {
    }
}
