/*
 * Converts between JSON text and plain objects: objects become Dictionary<string, object>, arrays
 * List<object>, and numbers long or double. Deserialize hands the text to a fresh Parser, whose
 * single index cursor walks it once. TryParseValue looks at the first non-space character and
 * dispatches to the object, array, string, number or literal reader. Those readers call back into
 * TryParseValue for nested values and return false at the first malformed spot, which makes
 * Deserialize return null. Serialize walks the object graph recursively through WriteValue into
 * one StringBuilder. Nothing is shared between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SolteDor
{
    /// <summary>
    /// JSON text to plain objects and back. An object becomes Dictionary&lt;string, object&gt;, an
    /// array List&lt;object&gt;, a whole number long, any other number double. Text that is not
    /// JSON (null, "" included) gives null.
    /// </summary>
    public static class MiniJson
    {
        public static object Deserialize(string json)
        {
            // A null string is turned away here because Parser reads json.Length; an empty or
            // all-whitespace string reaches the parser and fails there, which gives null too.
            if (json == null)
            {
                return null;
            }
            Parser parser = new Parser(json);
            object value;
            // Only the first value is read, and the literal null parses successfully to a null
            // value, so a caller cannot tell the text "null" from a failed parse.
            if (!parser.TryParseValue(out value))
            {
                return null;
            }
            return value;
        }

        /// <summary>
        /// A whole double keeps a decimal point ("1.0"), so text written here reads back with the
        /// same number types.
        /// </summary>
        public static string Serialize(object obj)
        {
            StringBuilder builder = new StringBuilder();
            WriteValue(builder, obj);
            return builder.ToString();
        }

        /// <summary>
        /// The type checks run in this order, so a type that is both IDictionary and IList is
        /// written as an object, a char becomes a one-character string, and any unmatched type is
        /// written as its quoted ToString text.
        /// </summary>
        private static void WriteValue(StringBuilder builder, object value)
        {
            if (value == null)
            {
                builder.Append("null");
            }
            else if (value is string)
            {
                WriteString(builder, (string)value);
            }
            else if (value is bool)
            {
                builder.Append((bool)value ? "true" : "false");
            }
            else if (value is char)
            {
                WriteString(builder, value.ToString());
            }
            else if (value is IDictionary)
            {
                IDictionary dictionary = (IDictionary)value;
                bool first = true;
                builder.Append('{');
                foreach (DictionaryEntry entry in dictionary)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    // Keys go through ToString, so an int key 5 is written as "5" and reads back
                    // as the string key "5".
                    WriteString(builder, entry.Key.ToString());
                    builder.Append(':');
                    WriteValue(builder, entry.Value);
                    first = false;
                }
                builder.Append('}');
            }
            else if (value is IList)
            {
                bool first = true;
                builder.Append('[');
                foreach (object item in (IList)value)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    WriteValue(builder, item);
                    first = false;
                }
                builder.Append(']');
            }
            else if (value is float || value is double || value is decimal)
            {
                // A float is formatted as float so "R" keeps its own shortest round-trip digits;
                // double and decimal are both formatted after conversion to double.
                string text = (value is float)
                    ? ((float)value).ToString("R", CultureInfo.InvariantCulture)
                    : Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture);
                // Example: 2.0 formats as "2" and becomes "2.0", so TryParseNumber sees the '.'
                // and returns a double; "1E+20" already has an exponent, and 'N' and 'I' stop ".0"
                // from being added to NaN, Infinity and -Infinity.
                if (text.IndexOfAny(new char[] { '.', 'E', 'e', 'N', 'I' }) < 0)
                {
                    text += ".0";
                }
                builder.Append(text);
            }
            else if (value is int || value is long || value is short || value is byte
                || value is sbyte || value is uint || value is ulong || value is ushort)
            {
                // Whole numbers use invariant digits with no group separators; a ulong above
                // long.MaxValue is written fine but reads back as a double because long.TryParse
                // fails on it.
                builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else
            {
                WriteString(builder, value.ToString());
            }
        }

        private static void WriteString(StringBuilder builder, string text)
        {
            builder.Append('"');
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            builder.Append("\\u");
                            builder.Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            builder.Append('"');
        }

        /// <summary>
        /// Each Try method starts at index and leaves it just past what it consumed. On false,
        /// index is left where the failure was found, and the whole parse is given up.
        /// </summary>
        private class Parser
        {
            private readonly string json;
            private int index;

            public Parser(string json)
            {
                this.json = json;
                index = 0;
            }

            public bool TryParseValue(out object value)
            {
                value = null;
                // Whitespace is skipped here, so the object and array readers can call this
                // straight after a '[' , ':' or ','.
                SkipWhite();
                if (index >= json.Length)
                {
                    return false;
                }
                char c = json[index];
                if (c == '{')
                {
                    return TryParseObject(out value);
                }
                if (c == '[')
                {
                    return TryParseArray(out value);
                }
                if (c == '"')
                {
                    string text;
                    bool ok = TryParseString(out text);
                    value = text;
                    return ok;
                }
                if (c == '-' || (c >= '0' && c <= '9'))
                {
                    return TryParseNumber(out value);
                }
                // Only the exact lowercase words are accepted, so "True" or "nul" ends in false.
                if (Match("true"))
                {
                    value = true;
                    return true;
                }
                if (Match("false"))
                {
                    value = false;
                    return true;
                }
                if (Match("null"))
                {
                    return true;
                }
                return false;
            }

            private bool TryParseObject(out object value)
            {
                value = null;
                Dictionary<string, object> table = new Dictionary<string, object>();
                // Steps over the '{' that TryParseValue saw but did not consume.
                index++;
                SkipWhite();
                if (index < json.Length && json[index] == '}')
                {
                    index++;
                    value = table;
                    return true;
                }
                while (true)
                {
                    // After a comma a quoted key must follow, so a trailing comma such as {"a":1,}
                    // fails here.
                    SkipWhite();
                    if (index >= json.Length || json[index] != '"')
                    {
                        return false;
                    }
                    string key;
                    if (!TryParseString(out key))
                    {
                        return false;
                    }
                    SkipWhite();
                    if (index >= json.Length || json[index] != ':')
                    {
                        return false;
                    }
                    index++;
                    object item;
                    if (!TryParseValue(out item))
                    {
                        return false;
                    }
                    // A repeated key keeps the last value.
                    table[key] = item;
                    SkipWhite();
                    if (index >= json.Length)
                    {
                        return false;
                    }
                    if (json[index] == ',')
                    {
                        index++;
                        continue;
                    }
                    if (json[index] == '}')
                    {
                        index++;
                        value = table;
                        return true;
                    }
                    // Any other character after a member, such as a missing comma in {"a":1
                    // "b":2}, fails the object.
                    return false;
                }
            }

            private bool TryParseArray(out object value)
            {
                value = null;
                List<object> array = new List<object>();
                index++;
                SkipWhite();
                if (index < json.Length && json[index] == ']')
                {
                    index++;
                    value = array;
                    return true;
                }
                while (true)
                {
                    object item;
                    // No whitespace skip is needed before this call because TryParseValue does it.
                    // A trailing comma such as [1,] fails here, since ']' starts no value.
                    if (!TryParseValue(out item))
                    {
                        return false;
                    }
                    array.Add(item);
                    SkipWhite();
                    if (index >= json.Length)
                    {
                        return false;
                    }
                    if (json[index] == ',')
                    {
                        index++;
                        continue;
                    }
                    if (json[index] == ']')
                    {
                        index++;
                        value = array;
                        return true;
                    }
                    return false;
                }
            }

            private bool TryParseString(out string text)
            {
                text = null;
                StringBuilder builder = new StringBuilder();
                // Steps over the opening quote. Raw characters, control characters included, are
                // copied as they are until a closing quote or a backslash.
                index++;
                while (index < json.Length)
                {
                    char c = json[index++];
                    if (c == '"')
                    {
                        text = builder.ToString();
                        return true;
                    }
                    if (c != '\\')
                    {
                        builder.Append(c);
                        continue;
                    }
                    if (index >= json.Length)
                    {
                        return false;
                    }
                    char e = json[index++];
                    switch (e)
                    {
                        case '"': builder.Append('"'); break;
                        case '\\': builder.Append('\\'); break;
                        case '/': builder.Append('/'); break;
                        case 'b': builder.Append('\b'); break;
                        case 'f': builder.Append('\f'); break;
                        case 'n': builder.Append('\n'); break;
                        case 'r': builder.Append('\r'); break;
                        case 't': builder.Append('\t'); break;
                        case 'u':
                            int code;
                            if (index + 4 > json.Length
                                || !int.TryParse(json.Substring(index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                            {
                                return false;
                            }
                            builder.Append((char)code);
                            index += 4;
                            break;
                        // An escape letter outside the list, such as \x, fails the string.
                        default:
                            return false;
                    }
                }
                // The text ended before a closing quote.
                return false;
            }

            private bool TryParseNumber(out object value)
            {
                value = null;
                int start = index;
                bool isWhole = true;
                // Collects every run of digits, signs, '.', 'e' and 'E' without checking their
                // order, and leaves the checking to the parses below. So "-" or "1-2" is consumed
                // whole and then fails both parses.
                while (index < json.Length)
                {
                    char c = json[index];
                    if (c == '.' || c == 'e' || c == 'E')
                    {
                        isWhole = false;
                    }
                    else if (!(c == '-' || c == '+' || (c >= '0' && c <= '9')))
                    {
                        break;
                    }
                    index++;
                }
                string text = json.Substring(start, index - start);
                if (isWhole)
                {
                    long whole;
                    // "42" gives long 42. "9223372036854775808" overflows long and falls through
                    // to the double parse below.
                    if (long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out whole))
                    {
                        value = whole;
                        return true;
                    }
                }
                double real;
                // Handles fractions, exponents and longs too large for long: "1.5e3" gives 1500.0.
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
                {
                    value = real;
                    return true;
                }
                return false;
            }

            private bool Match(string word)
            {
                // Compares the word against the text at the cursor and consumes it on a match;
                // otherwise index stays where it was.
                if (string.CompareOrdinal(json, index, word, 0, word.Length) == 0)
                {
                    index += word.Length;
                    return true;
                }
                return false;
            }

            private void SkipWhite()
            {
                // char.IsWhiteSpace accepts every Unicode space, so for example a non-breaking
                // space is skipped between tokens as well.
                while (index < json.Length && char.IsWhiteSpace(json[index]))
                {
                    index++;
                }
            }
        }
    }
}
