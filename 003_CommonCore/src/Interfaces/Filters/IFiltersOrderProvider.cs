namespace Common.Core.Interfaces.Filters
{
    /// <summary>
    /// The order in which the engine applies the filters, as a property list's bytes.
    /// </summary>
    public interface IFiltersOrderProvider
    {
        byte[] GetFiltersOrder();
    }
}
