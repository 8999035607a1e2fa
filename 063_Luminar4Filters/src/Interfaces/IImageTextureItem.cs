using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Common.Core.DataModels;
using Luminar.Filters.Interfaces;
using Luminar4.Filters.Models.Textures;

namespace Luminar4.Filters.Interfaces
{
    /// <summary>
    /// A texture of a texture list that shows a picture of itself and can be chosen.
    /// </summary>
    public interface IImageTextureItem : ITextureItem
    {
        BitmapSource TexturePreview { get; set; }

        BitmapSource TextureSelectedPreview { get; }

        ResourceInfo GetResourceInfo();

        Task PreloadTextureThumbnailsAsync();

        void PreloadTextureThumbnails();

        void UpdateModel(ITexturesModel model);

        void SetIsApplying(bool isApplying);

        void SetIsSelected(bool isSelected);

        void UpdateIsApplying();
    }
}
