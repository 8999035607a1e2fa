using System;
using System.Collections.Generic;

namespace Luminar.UI.Models
{
    /// <summary>
    /// The panorama wizard's navigation keys and the view type registered under each.
    /// </summary>
    public static class PanoramaViews
    {
        public static Dictionary<String, Type> ViewsDictionary { get; } = new();

        public static String Trim => nameof(Trim);
        public static String Projection => nameof(Projection);
        public static String Crop => nameof(Crop);
        public static String HDRBrackets => nameof(HDRBrackets);
        public static String FinalPreview => nameof(FinalPreview);
    }
}
