namespace Luminar.DAM.Core.Mediators
{
    /// <summary>
    /// The commands on the attributes of the catalogue's images.
    /// </summary>
    public class AttributesCommandManager
    {
    }
}
