using System.Text.RegularExpressions;

namespace ZalmeNo.Runtime.Scripts.Utils
{
    public static class StringExtensions
    {
        /// <summary>The text without its rich-text tags (&lt;mspace=..&gt;, &lt;/color&gt;, ...).</summary>
        public static string RemoveTags(this string text) => Regex.Replace(text ?? "", "<.*?>", "");
    }
}
