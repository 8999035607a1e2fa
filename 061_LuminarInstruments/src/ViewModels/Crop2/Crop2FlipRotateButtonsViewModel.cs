/*
 * A crop tool version of the flip and rotate buttons; it marks FlipRotateButtonsViewModel for
 * normal item margin and adds no behaviour.
 */
using Common.Crop.Models;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.Instruments.ViewModels.Crop;
using Luminar.Filters;

namespace Luminar.Instruments.ViewModels.Crop2;

/// <summary>
/// The attribute sets the margin this item gets in the filter panel.
/// </summary>
[FilterItemDisplay(Margin = FilterItemMargin.Normal)]
public class Crop2FlipRotateButtonsViewModel : FlipRotateButtonsViewModel
{
    public Crop2FlipRotateButtonsViewModel(IHintExecutor hintExecutor, CropImageModel cropImageModel)
        : base(hintExecutor, cropImageModel)
    {
    }
}
