/*
 * Formats amounts as whole numbers with a space between each group of thousands. For example,
 * 1234567 gives "1 234 567", or "1 234 567 USD" when a currency is given. FormatMonospace wraps
 * text in a TextMeshPro mspace tag.
 */
using System.Globalization;

namespace SolreTec
{
    /// <summary>How the game writes values: whole credits, thousands apart by a space.</summary>
    public static class GameUtils
    {
        private static readonly NumberFormatInfo Format = new NumberFormatInfo { NumberGroupSeparator = " ", NumberDecimalDigits = 0 };

        public static string FormatValue(long value) => value.ToString("N", Format);

        public static string GetFormattedValueString(long value, string currency = null) =>
            string.IsNullOrEmpty(currency) ? FormatValue(value) : $"{FormatValue(value)} {currency}";

        public static string FormatMonospace(string text, int size) => $"<mspace={size}>{text}</mspace>";
    }
}
