/*
 * Gallery-side model of one catalog image that exposes the underlying IDAMImageModel with its file
 * name, GUID and drag permission. It also holds the selection, visibility and accessibility flags
 * and handles navigation to the single-image, develop and GenXpand views. It is disposable and
 * also takes on the preview-model and image-behavior contracts, so whoever holds it must dispose
 * it. A listener passed to SetBehavior receives its change notices, and the CanNavigate checks sit
 * beside the matching Navigate calls.
 */
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.DAM.Infrastructure.Interfaces;
using System;
using System.Threading.Tasks;

namespace Luminar.DAM.Core.Interfaces.Gallery
{
    public interface IGalleryImageModel : IPreviewGalleryImageModel, IDAMImageModelBehavior, IDisposable
    {
        IDAMImageModel DamModel { get; }
        string FileName { get; }
        bool IsImageAccessible { get; }
        bool IsSuperSelected { get; }
        bool IsUserAttributesEnabled { get; }
        bool IsMultiSelected { get; set; }
        string Guid { get; }
        bool AllowDrag { get; }
        bool IsVisible { get; }

        /// <summary>
        /// Visibility notices come as a pair, one when the image is shown and one when it is
        /// hidden.
        /// </summary>
        void NotifyImageVisible();

        void NotifyImageHidden();

        bool CanNavigateToSingleImageView();
        void NavigateToSingleImageDevelopView();

        void NavigateToSingleImage();

        bool CanNavigateToDevelopView();

        Task UpdateColorContextAsync();

        void SetSuperSelected(bool isSuperSelected);
        
        DateTime GetImageDateTime();
        
        void SetBehavior(IGalleryImageModelBehavior galleryImageModelEventsListener);
        
        void NavigateToGenXpandView();
    }
}
