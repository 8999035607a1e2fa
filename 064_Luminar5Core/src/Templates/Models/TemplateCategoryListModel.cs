/*
 * Holds a category's name, description and lazy image for list display; all three are set once in
 * the constructor and never change.
 */
#region

using Common.Infrastructure.Images;

#endregion

namespace Luminar5.Core.Templates.Models
{
    public class TemplateCategoryListModel
    {
        #region Interface

        public string Name { get; }
        public string Description { get; }
        public LazyImageControl LazyImage { get; }

        public TemplateCategoryListModel(string name, string description, LazyImageControl lazyImage)
        {
            Name = name;
            Description = description;
            LazyImage = lazyImage;
        }

        #endregion
    }
}
