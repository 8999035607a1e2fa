/*
 * Waitable operation that produces the current result image at a requested size by running a
 * temporary processing pass over a copy of the manager's image processor.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Processing;
using Common.Infrastructure.Enums;
using MiplWrapper;
using System.Drawing;

namespace Common.Core.Operations
{
	public class GetMergedImageOperation : ProcessingOperationWaitable<IMiplImage>
	{
		private Size _size;

		public GetMergedImageOperation(Size size)
		{
			_size = size;
		}

		protected override IMiplImage ExecuteOperation(IProcessingExtended processingManager)
		{
			IMiplImage? resultImage = null;
			var processingSettings = new ProcessingSettings(Color.AliceBlue, "*", "*");
			// The using block disposes the processing wrapper once the image is taken; the
			// returned image reaches callers through the waitable task.
			using (var processing = new Processing.Processing(processingManager.CopyMiplImageProcessor(), ProcessingTypeEnum.GetResultImage, processingSettings))
			{
				resultImage = processing.GetCurrentImage(_size);
			}
			return resultImage;
		}
	}
}
