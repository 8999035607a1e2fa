using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Common.Core.DTO;
using Common.Core.Interfaces.Filters;
using Common.Core.Models;
using Common.Core.Storages;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Luminar5.Core.Effects.EffectsLayout;
using Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems;
using Luminar5.Core.Providers;
using PListNet;
using PListNet.Nodes;
using Xunit;
using Filters = Common.Infrastructure.Enums.Filters;

namespace Tests.Luminar5Core
{
    /// <summary>
    /// The tools the program ships: the edit panel's groups, each tool's filter in the filters info
    /// and its settings in the effects layout. FiltersInfo itself makes AdjustmentLayerInfos, which
    /// carry WPF images, so each tool's filter is made here as the filters' description factory
    /// makes it: the filter's kind and effects as FiltersInfo reads them. (The filter models hold WPF
    /// brushes, so the filters factory's models are followed through the code.)
    /// </summary>
    public class FiltersDataTests
    {
        private static IFilterDTO CreateFilter(JsonElement filter)
        {
            return new FilterDTO(Enum.Parse<Filters>(filter.GetProperty("filterType").GetString()), filter.GetProperty("name").GetString(), 0)
            {
                Effects = FiltersInfo.ReadEffects(filter, "effects")
            };
        }

        [Fact]
        public void EveryListedToolHasItsFilterOfItsKindAndItsSettings_AndTheOrderListsThem()
        {
            using var info = JsonDocument.Parse(new L5FiltersInfoProvider().GetFiltersInfo());
            var filters = info.RootElement.GetProperty("categories").EnumerateArray()
                .SelectMany(c => c.GetProperty("filters").EnumerateArray())
                .ToDictionary(f => f.GetProperty("identifier").GetString().ToFilterType(), CreateFilter);
            using var config = JsonDocument.Parse(new EffectsGroupsProvider().GetEffectsGroupsJson());
            var layout = new EffectsLayoutDeserializer(new EffectsLayoutProvider()).GetEffectsLayout().EffectsLayout;
            // The crop and layer tools come from the view models locator, through the factory's
            // tool path.
            var tools = config.RootElement[0].GetProperty("Items").EnumerateArray()
                .SelectMany(g => g.GetProperty("Items").EnumerateArray())
                .Select(x => x.GetProperty("Identifier").GetString().ToFilterType())
                .Except(new[] { FilterType.Crop, FilterType.LayerProperties }).ToList();

            Assert.Equal(tools.OrderBy(x => x), layout.Keys.OrderBy(x => x));
            foreach (var tool in tools)
            {
                var filter = filters[tool];
                // The tool's kind comes back from its filter's kind under any of its names (the
                // develop and dodge and burn filters have several).
                Assert.Equal(tool, filter.FilterType.ToFilterType());
                var shown = layout[tool].SelectMany(g => g.Children).SelectMany(c => c).OfType<Effect>()
                    .SelectMany(e => new[] { (e.Name, e.ParameterName), (e.NameRaw, e.ParameterName) });
                foreach (var (effectName, paramName) in shown)
                {
                    var effect = Assert.Single(filter.Effects, x => x.EffectName == effectName && x.ParamName == paramName);
                    Assert.True(effect.MinValue < effect.MaxValue, $"{tool} {paramName}");
                }

                // A level group needs at least three choices and a radio group four, or the
                // tool's items factory makes no control for them.
                var expanded = FilterExpandedCollection.GetFilterExpandedData(filter.FilterType, EffectInfoTypeEnum.Normal) as Dictionary<string, object>;
                foreach (var effect in filter.Effects.Where(x => x.EffectType is EffectType.tripleButton or EffectType.radioButton))
                {
                    var choices = Assert.IsType<List<string>>(expanded?[effect.ParamName]);
                    Assert.True(effect.EffectType == EffectType.tripleButton ? choices.Count >= 3 : choices.Count == 4, $"{tool} {effect.ParamName}");
                }
            }

            // Optional data is read as the effects' models take it: the lights' order as numbers.
            Assert.IsType<List<float>>(filters[FilterType.AIFaceDepth].GetEffect("Order").OptionalData);

            var order = (ArrayNode)PList.Load(new MemoryStream(new L5FiltersOrderProvider().GetFiltersOrder()));
            Assert.Equal(tools, order.Cast<StringNode>().Select(x => x.Value.ToFilterType()));
        }
    }
}
