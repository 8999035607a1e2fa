/*
 * Layout item with no properties, built for items of type Separator.
 */
namespace Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems
{
    internal class Separator : LayoutItem
    {
    }
}
