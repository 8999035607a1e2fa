namespace Common.Core.Services
{
    /// <summary>
    /// The erase tool's service; a document holds one.
    /// </summary>
    public class EraseService
    {
    }
}
