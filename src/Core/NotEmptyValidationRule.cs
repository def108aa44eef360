/*
 * A WPF binding rule that rejects null, empty or whitespace-only input with a German message and
 * accepts anything else.
 */
using System.Globalization;
using System.Windows.Controls;

namespace zenlera.Vending.Core
{
    public class NotEmptyValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            return string.IsNullOrWhiteSpace((value ?? "").ToString()) ? new ValidationResult(false, "Feld muss gefüllt sein.") : ValidationResult.ValidResult;
        }
    }
}
