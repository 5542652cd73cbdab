using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// String helpers for lists, query strings, numbers and version strings.
/// </summary>
public static class StringUtility
{
    /// <summary>
    /// Splits text at each separator: "a.mp3?v=3" with "?" gives ["a.mp3", "v=3"].
    /// </summary>
    public static List<string> StringToList(string text, string separator)
    {
        return new List<string>(text.Split(new string[] { separator }, StringSplitOptions.None));
    }

    /// <summary>
    /// "?a=1&amp;b=x%20y" (the leading "?" is optional) gives {a: "1", b: "x y"}. A pair without "="
    /// gets the value "", a later pair with the same name wins, and an empty query gives an empty
    /// dictionary.
    /// </summary>
    public static Dictionary<string, string> ParseQueryString(string query)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        if (string.IsNullOrEmpty(query))
        {
            return result;
        }
        if (query.StartsWith("?"))
        {
            query = query.Substring(1);
        }
        foreach (string pair in query.Split('&'))
        {
            if (pair == "")
            {
                continue;
            }
            int eq = pair.IndexOf('=');
            string key = eq < 0 ? pair : pair.Substring(0, eq);
            string value = eq < 0 ? "" : pair.Substring(eq + 1);
            result[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
        }
        return result;
    }

    /// <summary>
    /// The reverse of ParseQueryString, with the leading "?" (callers append it to a path): {a: "1", b: "x y"}
    /// gives "?a=1&amp;b=x%20y", no pairs give "". A null value is written as "".
    /// </summary>
    public static string ToQueryString(Dictionary<string, string> param)
    {
        StringBuilder builder = new StringBuilder();
        foreach (KeyValuePair<string, string> pair in param)
        {
            if (builder.Length > 0)
            {
                builder.Append('&');
            }
            builder.Append(Uri.EscapeDataString(pair.Key));
            builder.Append('=');
            builder.Append(Uri.EscapeDataString(pair.Value ?? ""));
        }
        return builder.Length > 0 ? "?" + builder.ToString() : "";
    }

    /// <summary>
    /// True for a decimal number such as "12", "-3" or "0.5"; false for null, "" and anything else.
    /// </summary>
    public static bool IsNumeric(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }
        int start = (text[0] == '-' || text[0] == '+') ? 1 : 0;
        bool digit = false;
        bool point = false;
        for (int i = start; i < text.Length; i++)
        {
            char c = text[i];
            if (c >= '0' && c <= '9')
            {
                digit = true;
            }
            else if (c == '.' && !point)
            {
                point = true;
            }
            else
            {
                return false;
            }
        }
        return digit;
    }

    /// <summary>
    /// A version as one comparable number from its first three parts, 1000 a step: "8.0" gives
    /// 8000000 and "10.3.1" gives 10003001. A part's leading digits count, so "4.4W" reads as 4.4;
    /// a missing part is 0 and a part above 999 counts as 999.
    /// </summary>
    public static int ToIntSeparateVersion(string version)
    {
        int result = 0;
        string[] parts = (version ?? "").Split('.');
        for (int i = 0; i < 3; i++)
        {
            int number = 0;
            if (i < parts.Length)
            {
                string part = parts[i].Trim();
                int length = 0;
                while (length < part.Length && char.IsDigit(part[length]))
                {
                    length++;
                }
                if (length > 0)
                {
                    number = Math.Min(int.Parse(part.Substring(0, Math.Min(length, 9))), 999);
                }
            }
            result = result * 1000 + number;
        }
        return result;
    }
}
