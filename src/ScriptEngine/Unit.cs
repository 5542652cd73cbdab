/*
 * Reads typed values from string-keyed object dictionaries such as parsed JSON, giving a fallback
 * instead of throwing on a missing key, a null or an unreadable value. IntParse and EnumParse both
 * work from the value's text, EnumParse by way of StringParse.
 */
using System;
using System.Collections.Generic;

namespace ScriptEngine
{
    /// <summary>
    /// 台本を構成する要素の基底。辞書からの値の取り出しを持つ。
    /// </summary>
    public class Unit
    {
        /// <summary>
        /// 文字列の取り出し。キーが無い、または値がnullならnull。
        /// </summary>
        public static string StringParse(Dictionary<string, object> d, string key)
        {
            if (d == null || !d.ContainsKey(key) || d[key] == null)
            {
                return null;
            }
            return d[key].ToString();
        }

        /// <summary>
        /// 整数の取り出し。MiniJsonのlong、double、文字列も受ける。キーが無い、または読めなければ0。
        /// </summary>
        public static int IntParse(Dictionary<string, object> d, string key)
        {
            if (d == null || !d.ContainsKey(key) || d[key] == null)
            {
                return 0;
            }
            int result;
            if (int.TryParse(d[key].ToString(), out result))
            {
                return result;
            }
            try
            {
                // A double 3.5 fails the text parse above and is rounded here to 4; a value beyond
                // int range throws and yields 0.
                return Convert.ToInt32(d[key]);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// 列挙の取り出し。名前でも数値でも受ける。読めなければdefault(T)。
        /// </summary>
        public static T EnumParse<T>(Dictionary<string, object> d, string key) where T : struct
        {
            string value = StringParse(d, key);
            if (string.IsNullOrEmpty(value))
            {
                return default(T);
            }
            T result;
            // Names are matched case-sensitively; a number with no matching member still parses,
            // so "7" gives (T)7.
            if (Enum.TryParse<T>(value, out result))
            {
                return result;
            }
            return default(T);
        }
    }
}
