/*
 * Listener contract passed to IGalleryImageModel.SetBehavior: notifications for preview,
 * selection, aspect ratio, accessibility, state, raw/jpg type, rating, color and flag changes.
 */
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Gallery.Interfaces
{
	public interface IGalleryImageModelBehavior
	{
		void UIPreviewUpdated();
		void ImageSelected();
		void ImageMultiSelected();
		void ImageUnselected();
		void AspectRatioChanged();
		void AccessibilityChanged(bool accessibility);

		void ImageStateChanged();

		void RawJpgTypeChanged(RawJpgType rawJpgType);

		void RatingUpdated(int rating);
		void ColorUpdated(ImageColorType imageColorType);
		void FlagUpdated(ImageFlagType imageFlagType);
	}
}
