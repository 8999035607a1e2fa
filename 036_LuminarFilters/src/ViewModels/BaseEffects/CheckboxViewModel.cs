using Common.Infrastructure.ImageProcessing.Layers;
using Luminar.Filters.Models;

namespace Luminar.Filters.ViewModels.BaseEffects;

/// <summary>
/// A check box that switches one effect on or off; with a layer given, it shows only for that
/// layer.
/// </summary>
public class CheckboxViewModel : BaseEffectViewModel
{
    public CheckboxViewModel(EffectModel model, LayerInfo? layerInfo)
        : base(model, layerInfo)
    {
    }
}
