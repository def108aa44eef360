/*
 * WPF validation rule for integer input: empty or whitespace text passes; any other text must
 * parse as an Int32 in the given culture. For example, "42" and " -7 " pass, while "1.5" and
 * "3000000000" fail.
 */
using System.Globalization;
using System.Windows.Controls;

namespace zenlera.Vending.Servicemanagement.Converter
{
    public class IntValidation : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string text = value?.ToString();
            if (string.IsNullOrWhiteSpace(text) || int.TryParse(text, NumberStyles.Integer, cultureInfo, out _))
                return ValidationResult.ValidResult;
            return new ValidationResult(false, "Bitte geben Sie eine ganze Zahl ein.");
        }
    }
}
