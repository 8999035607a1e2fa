namespace Luminar.DAM.Core.Helpers
{
    /// <summary>
    /// The catalogue's helper, one for the program.
    /// </summary>
    public class CatalogHelper
    {
    }
}
