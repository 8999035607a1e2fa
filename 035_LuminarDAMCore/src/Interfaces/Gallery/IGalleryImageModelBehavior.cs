/*
 * Receives change notices from a gallery image model: selection, preview refresh, accessibility,
 * raw/jpg pairing and user attributes such as rating, colour label and flag. Every method returns
 * void, so each is a one-way notice.
 */
using Luminar.DAM.Infrastructure.Enums;
using System;

namespace Luminar.DAM.Core.Interfaces.Gallery
{
    public interface IGalleryImageModelBehavior
    {
        /// <summary>
        /// Occurs after image access status is changed
        /// </summary>
        event Action AccessibilityAltered;

        void UIPreviewUpdated();

        void ImageSelected();

        void ImageMultiSelected();

        void ImageUnselected();

        /// <summary>
        /// AccessibilityUpdated carries no value, while AccessibilityChanged passes the new
        /// accessibility flag.
        /// </summary>
        void AccessibilityUpdated();
        void AccessibilityChanged(bool accessibility);

        void ImageStateChanged();

        void ImagePreviewUpdating(bool isUpdating);        

        void RawJpgTypeChanged(RawJpgType rawJpgType);

        void RatingUpdated(int rating);

        void UpdateRawJpgAndVirtualCopyAttributes();

        void UserAttributesUpdated();

        void ColorUpdated(ImageColorType imageColorType);

        void FlagUpdated(ImageFlagType imageFlagType);
    }
}
