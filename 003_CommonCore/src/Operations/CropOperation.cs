/*
 * Snapshots a crop adjustment at construction and later hands that snapshot to the processing
 * manager as the crop description.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces;

namespace Common.Core.Operations
{
	public class CropOperation : ProcessingOperation
	{
		public ICropAdjustment CropAdjustment { get; set; }

		public CropOperation(ICropAdjustment cropAdjustment)
		{
			if (cropAdjustment == null)
			{
				CropAdjustment = null;
				return;
			}
			// Copying the four fields into a new object keeps later edits to the caller's
			// adjustment out of what Execute sends; a null input stays null and is passed on as
			// null.
			CropAdjustment = new Core.DataModels.CropAdjustment
			{
				CropAngle = cropAdjustment.CropAngle,
				CropLocation = cropAdjustment.CropLocation,
				CropCenter = cropAdjustment.CropCenter,
				CropSize = cropAdjustment.CropSize
			};
		}

		public override void Execute(IProcessingExtended processingManager)
		{
			processingManager?.SetCropDescription(CropAdjustment);
		}
	}
}
