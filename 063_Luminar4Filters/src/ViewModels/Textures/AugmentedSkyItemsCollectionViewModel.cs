/*
 * Texture items collection for augmented sky. It keeps the base collection behaviour but overrides
 * the factory so that each resource becomes an AugmentedSkyTextureViewModel, which can show
 * bundled preview images.
 */
using Common.Core.Interfaces;

namespace Luminar4.Filters.ViewModels.Textures
{
    public class AugmentedSkyItemsCollectionViewModel : BaseTextureItemsCollectionViewModel
    {
        public AugmentedSkyItemsCollectionViewModel(Models.Textures.ITexturesModel model,
            Luminar4.Filters.Models.Textures.TextureLoader textureLoader, IPreviewLoader previewLoader)
                : base(model, textureLoader, previewLoader)
        {
        }

        protected override BaseImageTextureViewModel CreateImageTextureViewModel(Models.Textures.ITexturesModel model,
            Common.Core.DataModels.ResourceInfo resourceInfo, IPreviewLoader previewLoader)
        {
            return new AugmentedSkyTextureViewModel(model, resourceInfo, previewLoader);
        }
    }
}
