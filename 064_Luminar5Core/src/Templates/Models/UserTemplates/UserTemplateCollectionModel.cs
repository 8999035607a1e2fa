/*
 * Visual item for a built-in user template collection, whose name and images come from a
 * UserTemplateCollectionType value. Name is the enum's description text and LocalizedName is its
 * translation. Images are read as embedded resources of the running assembly and wrapped as lazy
 * images by the image factory.
 */
using System.Reflection;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Images;
using Common.Localizer.Helpers;

namespace Luminar5.Core.Templates.Models.UserTemplates
{
    public class UserTemplateCollectionModel : IVisualItem
    {
        private const string BigPngSuffix = "_big.png";
        private const string SmallPngSuffix = "_small.png";
        private readonly IImageFactory _imageFactory;

        public string Name { get; }
        public string LocalizedName { get; }
        public string ShortDescription { get; }
        public string LongDescription { get; }
        public LazyImageControl BigLazyImage { get; }
        public LazyImageControl SmallLazyImage { get; }

        public UserTemplateCollectionModel(IImageFactory imageFactory, UserTemplateCollectionType type,
            string longDescription, string shortDescription)
        {
            _imageFactory = imageFactory;
            ShortDescription = shortDescription;

            // The Recent type gets no images, so both image properties stay null for it.
            if (type != UserTemplateCollectionType.Recent)
            {
                BigLazyImage = GetImage(GetBigImageName(type));
                SmallLazyImage = GetImage(GetSmallImageName(type));
            }

            Name = type.GetDescription();
            LocalizedName = type.GetDescription().Translate();
            LongDescription = longDescription;
        }

        private LazyImageControl GetImage(string name)
        {
            var imageBytes = GetImageBytes(name);
            return _imageFactory.CreateLazyImage(imageBytes);
        }

        /// <summary>
        /// The resource name is the enum member name plus the suffix, lowercased; a member named
        /// Custom would map to custom_small.png.
        /// </summary>
        private static string GetSmallImageName(UserTemplateCollectionType type) => $"{type}{SmallPngSuffix}".ToLowerInvariant();
        private static string GetBigImageName(UserTemplateCollectionType type) => $"{type}{BigPngSuffix}".ToLowerInvariant();

        /// <summary>
        /// Resources are always read from the assembly that contains this class, whichever code
        /// calls it.
        /// </summary>
        private static byte[] GetImageBytes(string name) =>
            Assembly.GetExecutingAssembly().ReadFileBytesFromAssembly(name);

    }
}
