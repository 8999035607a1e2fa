namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// Locks the paid tools that this licence does not unlock in the current image's edits.
    /// </summary>
    public interface IToolsLocker
    {
        void LockToolsForCurrentComposer(bool needUpdateEdits);
    }
}
