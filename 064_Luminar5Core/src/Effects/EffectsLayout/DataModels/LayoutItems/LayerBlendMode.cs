/*
 * Layout item for a layer blend mode control, with no JSON properties.
 */
namespace Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems
{
    public class LayerBlendMode : LayoutItem
    {
    }
}
