namespace Common.Core.Managers
{
    /// <summary>
    /// Removes objects from a layer by painting them out; a document holds one for its erase tool.
    /// </summary>
    public class EraseManager
    {
    }
}
