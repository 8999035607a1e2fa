using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// Finds the image a number of places before or after another in the gallery's order.
    /// </summary>
    public interface IRelativeImageModelProvider
    {
        IDAMImageModel GetImageModelRelativeTo(string modelGuid, int offset);
    }
}
