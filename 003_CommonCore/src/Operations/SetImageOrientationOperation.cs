/*
 * Operation that applies a chosen image orientation through the processing manager; the property
 * is settable, so the value held at Execute time is the one sent.
 */
using Common.Core.Interfaces;
using MiplWrapper;

namespace Common.Core.Operations
{
	public class SetImageOrientationOperation : ProcessingOperation
	{
		public ImageOrientationEnum ImageOrientationEnum { get; set; }

		public SetImageOrientationOperation(ImageOrientationEnum imageOrientationEnum)
		{
			ImageOrientationEnum = imageOrientationEnum;
		}

		public override void Execute(IProcessingExtended processingManager)
		{
			if (processingManager != null)
			{
				processingManager.SetImageOrientation(ImageOrientationEnum);
			}
		}
	}
}
