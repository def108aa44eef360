/*
 * Conversions of EVA-DTS element values.
 */
using System;
using System.Globalization;

namespace zenlera.Vending.EVADTSImport
{
    public static class EVADTSExtensions
    {
        /// <summary>
        /// Betrag in kleinsten Einheiten ("150") mit AppCore.DecimalPosition Nachkommastellen (1,50); leer oder ungültig → null
        /// </summary>
        public static decimal? ToEVADecimal(this string _Value)
        {
            long value;
            if (string.IsNullOrWhiteSpace(_Value) || !long.TryParse(_Value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value))
                return null;
            decimal divisor = 1;
            for (int i = 0; i < AppCore.DecimalPosition; i++) divisor *= 10;
            return value / divisor;
        }
    }
}
