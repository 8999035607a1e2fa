/*
 * Writes the detected classifications to the info log as one line, heaviest weight first, with
 * each entry as key:value and the entries separated by a pipe.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;

namespace Luminar5.Core.Templates.SuggestedItems.Loggers
{
    internal static class SuggestedItemsLogger
    {
        public static void WriteOrderedClassifications(IReadOnlyDictionary<string, float> classifications)
        {
            Log.Info(() => "Detection: " + GetOrderedClassifications(classifications));
        }

        private static string GetOrderedClassifications(IReadOnlyDictionary<string, float> classifications)
        {
            // For {sky: 0.7, person: 0.2} the logged line reads Detection: sky:0.7 | person:0.2.
            var values = classifications.OrEmptyIfNull()
                .OrderByDescending(x => x.Value)
                .Select(x => $"{x.Key}:{x.Value}");

            return string.Join(" | ", values);
        }
    }
}
