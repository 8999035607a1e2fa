namespace Luminar.DAM.Core.Models
{
    public static class DAMImageModelExtensions
    {
        /// <summary>
        /// Whether the image's file can be reached.
        /// </summary>
        public static bool GetIsAccessible(this IDAMImageModel model)
        {
            return model.GetIsImageAccessible();
        }
    }
}
