using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Common.Core.DTO;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Luminar5.Core.Effects.EffectsLayout;
using Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems;
using Luminar5.Core.Providers;
using PListNet;
using PListNet.Nodes;
using Xunit;

namespace Tests.Luminar5Core
{
    /// <summary>
    /// The filters' data the program ships: each tool of the effects layout has its filter in the
    /// filters info, of a kind that names the tool again, with every effect the layout shows; the
    /// order parses. (FiltersInfo itself makes AdjustmentLayerInfos, which carry WPF images, so the
    /// info is read here as FiltersInfo reads it: its fields and effects as EffectDTOs.)
    /// </summary>
    public class FiltersDataTests
    {
        [Fact]
        public void TheShippedFiltersInfoGivesEveryLayoutToolItsFilterAndTheOrderParses()
        {
            using var info = JsonDocument.Parse(new L5FiltersInfoProvider().GetFiltersInfo());
            var filters = info.RootElement.GetProperty("categories").EnumerateArray()
                .SelectMany(c => c.GetProperty("filters").EnumerateArray())
                .ToDictionary(f => f.GetProperty("identifier").GetString());
            var layout = new EffectsLayoutDeserializer(new EffectsLayoutProvider()).GetEffectsLayout();

            foreach (var (filterType, groups) in layout.EffectsLayout)
            {
                var filter = filters[filterType.ToString()];
                Assert.True(Enum.TryParse(filter.GetProperty("filterType").GetString(), out Filters kind));
                Assert.Equal(filterType, kind.ToString().ToFilterType());
                var effects = JsonSerializer.Deserialize<List<EffectDTO>>(filter.GetProperty("effects").GetRawText(),
                    new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                var shown = groups.SelectMany(g => g.Children).SelectMany(c => c).OfType<Effect>()
                    .SelectMany(e => new[] { (e.Name, e.ParameterName), (e.NameRaw, e.ParameterName) });
                foreach (var (effectName, paramName) in shown)
                {
                    var effect = Assert.Single(effects, x => x.EffectName == effectName && x.ParamName == paramName);
                    Assert.True(effect.MinValue < effect.MaxValue);
                }
            }

            var order = (ArrayNode)PList.Load(new MemoryStream(new L5FiltersOrderProvider().GetFiltersOrder()));
            Assert.Equal(new[] { "RAW", "LensCorrections" }, order.Cast<StringNode>().Select(x => x.Value));
        }
    }
}
