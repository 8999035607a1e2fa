/*
 * Reads button descriptions declared as IButtonInfo. It picks ToolsButtonInfo or EditsButtonInfo
 * from the Identifier field, then attaches the injected tabs factory, which the JSON does not
 * carry, to the result.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Luminar.Filters.Tabs;
using Luminar5.Core.Effects.EffectsGroups.DataModels;
using Luminar5.Core.Effects.JsonConverters.Base;
using Luminar.Filters.DataModels.PanelItems;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Luminar5.Core.Effects.JsonConverters
{
    internal class ButtonInfoJsonConverter : BaseJsonConverter<IButtonInfo>
    {
        private readonly IFiltersTabsFactory _tabsFactory;

        /// <summary>
        /// The given converters go to the base and are used for concrete button subclasses during
        /// the nested parse.
        /// </summary>
        public ButtonInfoJsonConverter(
            IFiltersTabsFactory tabsFactory,
            [NotNull]
            params JsonConverter[] converters)
            : base(converters)
        {
            _tabsFactory = tabsFactory;
        }

        /// <summary>
        /// Every button gets the same tabs factory instance, set after parsing.
        /// </summary>
        protected override IButtonInfo DeserializeObject(JObject jObject)
        {
            var buttonInfo = GetButtonInfo(jObject);
            buttonInfo.TabsFactory = _tabsFactory;
            return buttonInfo;
        }

        private ButtonInfo GetButtonInfo(JObject jObject)
        {
            // Identifier must exist and convert to a ButtonType. A missing field fails with an
            // exception here, and any ButtonType other than Tools or Edits throws
            // ArgumentOutOfRangeException.
            var buttonType = jObject["Identifier"].ToObject<ButtonType>();
            return buttonType switch
            {
                ButtonType.Tools => DeserializeObject<ToolsButtonInfo>(jObject),
                ButtonType.Edits => DeserializeObject<EditsButtonInfo>(jObject),
                _ => throw new ArgumentOutOfRangeException(),
            };
        }
    }
}
