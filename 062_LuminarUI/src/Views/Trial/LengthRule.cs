/*
 * Binding validation rule that accepts only a string of exactly Length characters.
 */
using System.Windows.Controls;

namespace Luminar.UI.Views.Trial
{
    public class LengthRule : ValidationRule
    {
        public int Length { get; set; }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            var str = (string)value;
            // With Length 6, "ABC123" passes and "ABC12" fails. Null and empty strings always
            // fail, so a Length of 0 rejects everything.
            return !string.IsNullOrEmpty(str) && str.Length == Length ? ValidationResult.ValidResult : new ValidationResult(false, "Activation code not valid");
        }
    }
}
