namespace Luminar.DAM.Core.DataModels
{
    /// <summary>
    /// An image's history state as an undo step keeps it.
    /// </summary>
    public class DBImageStateDTO
    {
    }
}
