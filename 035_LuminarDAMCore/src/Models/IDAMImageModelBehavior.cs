/*
 * Receives an image model's changes for the view that shows it: selection, preview, accessibility,
 * RAW and JPG pairing, and user attributes. DAMImageModel keeps at most one such listener and
 * calls it after writing the change it reports.
 */
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Core.Models
{
    /// <summary>
    /// What an image model tells the one view model that shows it.
    /// </summary>
    public interface IDAMImageModelBehavior
    {
        void ImageSelected();

        void ImageMultiSelected();

        void ImageUnselected();

        void ImageStateChanged();

        void ImagePreviewUpdating(bool isUpdating);

        void AccessibilityChanged(bool accessibility);

        void AccessibilityUpdated();

        void PreviewUpdated(IImagePreviewDataModel args);

        void RawJpgTypeChanged(RawJpgType rawJpgType);

        void RatingUpdated(int rating);

        void ColorUpdated(ImageColorType imageColorType);

        void FlagUpdated(ImageFlagType imageFlagType);

        void UpdateRawJpgAndVirtualCopyAttributes();

        void UserAttributesUpdated();
    }
}
