/*
 * Changes the mask of a document's layout, addressed by a uint idLayout: clearing, removing,
 * inverting, filling, copying, pasting and updating it. Clearing and removing each have a
 * WithoutHistory form, and ShowMask is the only member that takes no document.
 */
namespace Common.Core.Interfaces
{
	public interface IMasksService
	{
		bool CanCopy { get; }

		void ClearMask(IImageDocument document, uint idLayout);

		void ClearMaskWithoutHistory(IImageDocument document, uint idLayout);

		void RemoveMask(IImageDocument document, uint idLayout);

		void RemoveMaskWithoutHistory(IImageDocument document, uint idLayout);

		void InvertMask(IImageDocument document, uint idLayout);

		void FillMask(IImageDocument document, uint idLayout);

		void CopyMask(IImageDocument document, uint idLayout);

		void PasteMask(IImageDocument document, uint idLayout);

		void ShowMask(bool isShow);

		void MaskUpdate(IImageDocument document, uint idLayout);

		void MaskUpdateOnlyPreview(IImageDocument document, uint idLayout);

		void MaskCacheUpdate(IImageDocument document, uint idLayout);
	}
}
