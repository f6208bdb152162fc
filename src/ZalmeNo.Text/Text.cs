using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ZalmeNo.Text
{
    /// <summary>The game's strings, from Resources/strings.txt (key=format, one a line); a missing key is shown as itself.</summary>
    public static class Text
    {
        private static Dictionary<string, string> _strings;

        public static string Get(string key, params object[] args)
        {
            _strings ??= File.ReadAllLines(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "strings.txt"))
                .Where(l => l.Contains('=') && !l.StartsWith("#"))
                .ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
            return _strings.TryGetValue(key, out var format) ? string.Format(CultureInfo.InvariantCulture, format, args) : key;
        }
    }
}
