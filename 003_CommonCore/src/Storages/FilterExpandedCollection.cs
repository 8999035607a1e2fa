using System.Collections.Generic;
using Common.Infrastructure.Enums;

namespace Common.Core.Storages
{
    /// <summary>
    /// Extra data a filter's panel shows for each kind of layer: the captions of the choices of a
    /// filter's choice controls (radio buttons, level buttons), by parameter. A level group's first
    /// entry is its empty slot.
    /// </summary>
    public static class FilterExpandedCollection
    {
        private static readonly List<string> Levels = new List<string> { string.Empty, "Low", "Mid", "High" };

        private static readonly Dictionary<Filters, Dictionary<string, object>> Choices = new Dictionary<Filters, Dictionary<string, object>>
        {
            { Filters.GaussianBlur, new Dictionary<string, object> { { "BlurType", new List<string> { "Gaussian", "Motion", "Twisted", "Tilt-shift" } } } },
            { Filters.DenoiseAIFilter, new Dictionary<string, object> { { "Level", Levels } } },
            { Filters.DeblurAIFilter, new Dictionary<string, object> { { "Level", Levels } } },
        };

        /// <summary>
        /// The filter's extra data for the kind of layer, or null when it has none; the choices are
        /// the same for every kind of layer.
        /// </summary>
        public static object GetFilterExpandedData(Filters filterType, EffectInfoTypeEnum effectInfoType)
        {
            return effectInfoType == EffectInfoTypeEnum.Normal && Choices.TryGetValue(filterType, out var data) ? data : null;
        }
    }
}
