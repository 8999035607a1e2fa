/*
 * Turns each JSON layout item into its concrete LayoutItem subclass by reading the type field and
 * switching on it. Known types are parsed through the base helper, whose nested parse keeps this
 * converter for child lists declared as LayoutItem but not for the concrete class itself. A
 * missing or unreadable type, or one with no case, is logged and yields null instead of throwing,
 * so one bad item leaves a null entry in its list rather than failing the whole layout.
 */
using System;
using Common.Infrastructure.Logics.Loggers;
using Luminar5.Core.Effects.EffectsLayout.DataModels;
using Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems;
using Luminar5.Core.Effects.JsonConverters.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Luminar5.Core.Effects.JsonConverters
{
    internal class LayoutItemConverter : BaseJsonConverter<LayoutItem>
    {
        private const string TypePropertyName = "type";

        /// <summary>
        /// No sub-converters are given, so concrete item classes are read by plain property mapping
        /// in the nested parse.
        /// </summary>
        public LayoutItemConverter()
            : base()
        {
        }

        protected override LayoutItem DeserializeObject(JObject jObject)
        {
            // Starts as Error so that a failed read falls through to the default case.
            var type = LayoutItemType.Error;
            try
            {
                // A missing type field makes the indexer return null and this call throw. That
                // case, and a value with no LayoutItemType match, ends in the catch.
                type = jObject[TypePropertyName].ToObject<LayoutItemType>();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            // Each case parses the same JObject as a different class. Error, and any value without
            // a case here, goes to GetDefaultElement.
            return type switch
            {
                LayoutItemType.Parameter => DeserializeObject<Effect>(jObject),
                LayoutItemType.Separator => DeserializeObject<Separator>(jObject),
                LayoutItemType.Label => DeserializeObject<Label>(jObject),
                LayoutItemType.Tabs => DeserializeObject<Tabs>(jObject),
                LayoutItemType.WhiteBalance => DeserializeObject<WhiteBalance>(jObject),
                LayoutItemType.PresetsComboBox => DeserializeObject<PresetsComboBox>(jObject),
                LayoutItemType.CameraProfile => DeserializeObject<CameraProfile>(jObject),
                LayoutItemType.Curves => DeserializeObject<Curves>(jObject),
                LayoutItemType.PopUpTabs => DeserializeObject<PopUpTabs>(jObject),
                LayoutItemType.LightTabs => DeserializeObject<LightTabs>(jObject),
                LayoutItemType.LayerBlendMode => DeserializeObject<LayerBlendMode>(jObject),
                LayoutItemType.ItemsEnablingSwitch => DeserializeObject<ItemsEnablingSwitch>(jObject),
                LayoutItemType.DepthMask => DeserializeObject<DepthMask>(jObject),
                LayoutItemType.FocusDistance => DeserializeObject<FocusDistance>(jObject),
                LayoutItemType.VisualSwitcher => DeserializeObject<VisualSwitcher>(jObject),
                _ => GetDefaultElement(type),
            };
        }

        /// <summary>
        /// Logs the type and returns null, so lists of LayoutItem can hold null entries.
        /// </summary>
        private static LayoutItem GetDefaultElement(LayoutItemType layoutItemType)
        {
            Log.Error($"{nameof(LayoutItemConverter)}, {layoutItemType}");
            return null;
        }
    }
}
