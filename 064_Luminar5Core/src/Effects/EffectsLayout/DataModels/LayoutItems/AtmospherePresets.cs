/*
 * Layout item with no members of its own, so only its type distinguishes it.
 */
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems
{
    public class AtmospherePresets : LayoutItem
    {
    }
}
