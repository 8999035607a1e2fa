/*
 * Gives back the gallery reset type to apply, through one consume call that takes no arguments.
 */
using Luminar.DAM.Core.Enums;

namespace Luminar.DAM.Core.Interfaces.Gallery
{
    public interface IResetGalleryProvider
    {
        ResetGalleryType ConsumeResetType();
    }
}
