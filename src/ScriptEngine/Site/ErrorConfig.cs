/*
 * Colour of error text, given by a site subclass set as Instance.
 */
using UnityEngine;

namespace ScriptEngine.Site
{
    /// <summary>
    /// エラー表示の設定。
    /// </summary>
    public abstract class ErrorConfig
    {
        public static ErrorConfig Instance { get; set; }

        public abstract Color TextColor { get; }
    }
}
