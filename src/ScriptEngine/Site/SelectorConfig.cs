/*
 * Text colour and style of choices, given by a site subclass set as Instance.
 */
using UnityEngine;

namespace ScriptEngine.Site
{
    /// <summary>
    /// 選択肢の設定。
    /// </summary>
    public abstract class SelectorConfig
    {
        public static SelectorConfig Instance { get; set; }

        public abstract Color TextColor { get; }
        public abstract SelectorStyleType Style { get; }
    }
}
