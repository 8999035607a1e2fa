namespace Luminar4.Filters.Interfaces
{
    /// <summary>
    /// An item the texture popup lists: a texture collection, its filter, a separator or a margin.
    /// </summary>
    public interface IPopupItem
    {
    }
}
