/*
 * Colour of history text, given by a site subclass set as Instance.
 */
using UnityEngine;

namespace ScriptEngine.Site
{
    /// <summary>
    /// 履歴の設定。
    /// </summary>
    public abstract class HistoryConfig
    {
        public static HistoryConfig Instance { get; set; }

        public abstract Color TextColor { get; }
    }
}
