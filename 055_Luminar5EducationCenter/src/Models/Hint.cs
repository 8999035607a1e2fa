/*
 * Plain data for one tutorial hint: a pixel position, a name and help text, and the type, filter,
 * effect and parameter names it refers to.
 */
using System.Windows;

namespace Luminar5.EducationCenter.Models
{
    public class Hint
    {
        public Point HintPositionInPixel { get; set; }
        public string HintName { get; set; }
        public string HelpInfo { get; set; }
        public string HintType { get; set; }
        public string HintFilter { get; set; }
        public string HintEffectName { get; set; }
        public string HintParamName { get; set; }
    }
}
