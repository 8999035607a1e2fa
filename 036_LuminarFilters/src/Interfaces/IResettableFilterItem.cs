namespace Luminar.Filters.Interfaces
{
    /// <summary>
    /// A panel item that can put its own state back to its default.
    /// </summary>
    public interface IResettableFilterItem
    {
        void Reset();
    }
}
