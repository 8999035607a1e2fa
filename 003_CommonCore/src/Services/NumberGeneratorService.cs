/*
 * Supplies identifiers for new layers and objects. It finds the next display number by scanning
 * image layer names for a trailing number, hands out a static counter ID shared across all
 * instances, and creates random GUID strings.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Common.Core.Interfaces;

namespace Common.Core.Services
{
    public class NumberGeneratorService : INumberGeneratorService
    {
        private const int LayerNameStartNumber = 1;
        /// <summary>
        /// Static, so every instance draws from the same sequence; it starts at 0.
        /// </summary>
        private static uint _nextID;


        private bool TryParseLayerDisplayNumber(string layerName, out int layerNumber)
        {
            layerNumber = 0;
            // A name with no space, or whose last space is at index 0, has no number. The
            // substring keeps the leading space, which `int.TryParse` accepts, so "Layer 12"
            // parses " 12" as 12.
            var currentBracketIndex = layerName.LastIndexOf(" ");

            if (currentBracketIndex < 1)
            {
                return false;
            }

            return int.TryParse(layerName.Substring(currentBracketIndex), out layerNumber);
        }

        public int GetNextLayerNameNumber(IEnumerable<ILayer> layers)
        {
            var maxExistingLayerNumber = 0;
            // Only image layers count. A null or empty list, or one with no numbered names, yields
            // 1; otherwise the result is the highest number + 1, so "Layer 3" and "Layer 7" give
            // 8.
            if (layers != null && layers.Any())
            {
                foreach (var layer in layers)
                {
                    var layerNumber = 0;
                    if (layer.LayerType == Infrastructure.Enums.LayerTypeEnum.Image && TryParseLayerDisplayNumber(layer.Name, out layerNumber))
                    {
                        maxExistingLayerNumber = Math.Max(maxExistingLayerNumber, layerNumber);
                    }
                }
            }

            return maxExistingLayerNumber + 1;
        }

        public uint GetNextID()
        {
            // Returns the current value, then advances, so the first call returns 0.
            var result = _nextID;
            ++_nextID;
            return result;
        }

        public string GetNextGUID()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
