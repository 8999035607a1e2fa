using System.Collections.Generic;
using System.Windows.Media;

namespace Luminar.Filters.Models
{
    /// <summary>
    /// A named set of a tool's values (a white balance "As Shot", a sky look ...); a value left
    /// null is not part of the preset.
    /// </summary>
    public class PresetFromParameters
    {
        public string Name { get; set; }

        public Dictionary<string, double?> Preset { get; set; }

        public Brush Background { get; set; }
    }
}
