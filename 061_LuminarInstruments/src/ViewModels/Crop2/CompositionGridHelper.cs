/*
 * Maps each composition grid to the English display name used by the crop menus. Callers translate
 * the returned text, and any grid that is not listed gets null.
 */
using Common.ImageProcessing.Primitives;

namespace Luminar.Instruments.ViewModels.Crop2;

public static class CompositionGridHelper
{
    public static string? GetName(CompositionGridEnum grid)
    {
        // Only these five grids have names; OverlayMenuViewModel relies on that when it uses the
        // null-forgiving operator.
        return grid switch
        {
            CompositionGridEnum.RuleOfThirds => "Rule of Thirds",
            CompositionGridEnum.GoldenRatio => "Golden Ratio",
            CompositionGridEnum.GoldenSpiral => "Golden Spiral",
            CompositionGridEnum.GoldenTriangle => "Golden Triangle",
            CompositionGridEnum.Centered => "Centered",
            _ => null
        };
    }
}
