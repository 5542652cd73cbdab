/*
 * The site sets Instance to its own subclass, which reports the screen orientation, how the
 * display is fitted, and the base size.
 */
using UnityEngine;

namespace ScriptEngine.Site
{
    /// <summary>
    /// 画面の設定。サイト側が継承してInstanceに置く。
    /// </summary>
    public abstract class DisplayConfig
    {
        public enum OrientationType
        {
            HORIZONTAL,
            VERTICAL,
        }

        /// <summary>
        /// Null until the site sets it.
        /// </summary>
        public static DisplayConfig Instance { get; set; }

        public abstract OrientationType Orientation { get; }
        public abstract Config.DisplayFitCode DisplayFit { get; }

        /// <summary>
        /// 基礎サイズ
        /// </summary>
        public abstract Rect BasicSize { get; }
    }
}
