/*
 * A plain crop-mode view model for aspect-ratio settings; it passes the crop image model, hint
 * executor and dispatcher to CropModeViewModel and adds nothing else.
 */
using Common.Crop.Models;
using Luminar.Core.Interfaces.Tutorial;
using Common.Infrastructure.ApplicationEnvironment;
using Luminar.Instruments.ViewModels.Crop;

namespace Luminar.Instruments.ViewModels.Crop2;

public class AspectRatioViewModel : CropModeViewModel
{
	public AspectRatioViewModel(CropImageModel cropImageModel, IHintExecutor hintExecutor, IDispatcher dispatcher)
		: base(cropImageModel, hintExecutor, dispatcher)
	{
	}
}
