namespace Luminar.DAM.Library.Interfaces
{
    /// <summary>
    /// Marks a view model whose element can be dragged and dropped on within a dropping container.
    /// </summary>
    public interface IDraggedElement
    {
    }
}
