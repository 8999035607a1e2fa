using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.DataModels
{
    /// <summary>
    /// An image and whether a smart filter's query selects it.
    /// </summary>
    public class QueryImageDataModel
    {
        public QueryImageDataModel(IDAMImageModel image, bool isInQuery)
        {
            Image = image;
            IsInQuery = isInQuery;
        }

        public IDAMImageModel Image { get; }

        public bool IsInQuery { get; }
    }
}
